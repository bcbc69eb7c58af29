/*
 * Shows the outgoing network send rate and the local player's latency, averaged over sample
 * windows. Each frame it adds the change in NetworkTransport's outgoing byte count, in kilobytes,
 * and the latency weighted by frame time. Once the accumulated time passes sampleIntervalInSecond,
 * it divides both by the elapsed time, writes them to the two Text fields and resets the counters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class NetMetrics : MonoBehaviour
{
    [SerializeField] float sampleIntervalInSecond = 1;
    float KBCount = 0; 
    float timeCount = 0;
    float prevKiloByteSent = 0;
    float latencyStack = 0;
    [SerializeField] Text sendRateDisplay;
    [SerializeField] Text latencyDisplay;
    SnapShotNetSync[] netSyncs = null;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        SnapShotNetSync snapShot = tryGetLocalPlayerNetSync();
        float latency = snapShot != null ? snapShot.getLatency() : 0;
        // Weighting by deltaTime makes latencyStack / timeCount a time-weighted average; frames
        // with no local player add 0.
        latencyStack += latency * Time.deltaTime;

        float currentFullBytes = NetworkTransport.GetOutgoingFullBytesCount() / 1000f;
        // prevKiloByteSent starts at 0, so the first delta carries everything sent before this
        // component's first update.
        float delta = currentFullBytes - prevKiloByteSent;
        prevKiloByteSent = NetworkTransport.GetOutgoingFullBytesCount() / 1000f; //convert bytes to kilo byte

        timeCount += Time.deltaTime;
        KBCount += delta;

        if (timeCount > sampleIntervalInSecond)
        {
            // Example: frames summing to 1.02 s with 51 KB sent display 50 kb/sec.
            sendRateDisplay.text = System.Math.Round(KBCount / timeCount, 1) + " kb/sec sendrate";
            float displayLatency = latencyStack / timeCount;
            latencyDisplay.text = displayLatency + " ms latency";
            latencyStack = 0;
            KBCount = 0; //reset flow counter
            timeCount = 0; //reset flow counter
        }
    }

    SnapShotNetSync tryGetLocalPlayerNetSync ()
    {
        // Searches the scene again while the local player has not been found.
        if (netSyncs == null || netSyncs.Length == 0)
        {
            netSyncs = GameObject.FindObjectsOfType<SnapShotNetSync>();
        }

        if (netSyncs != null)
        {
            for (int i = 0; i < netSyncs.Length; i++)
            {
                if (netSyncs[i] == null)
                {
                    continue;
                }

                if (netSyncs[i].isLocalPlayer == true)
                {
                    return netSyncs[i];
                }
            }
        }

        // Clearing the cache forces a fresh scene search on the next call whenever the local
        // player is not among the cached objects.
        netSyncs = null;
        return null;
    }
}
