using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggles the VerticalLayoutGroup every frame for a set time, forcing the layout to rebuild.
/// </summary>
public class FixLayoutOnEnabled : MonoBehaviour
{
    VerticalLayoutGroup vertical;
    float timeToStopUpdate = 0;

    // Start is called before the first frame update
    void Start()
    {
        vertical = GetComponent<VerticalLayoutGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time < timeToStopUpdate)
        {
            //Fix bug where parent layout object will not call something, force to update
            if (vertical.enabled == true) { vertical.enabled = false; }
            else { vertical.enabled = true; }
        }
    }

    /// <summary>
    /// Keeps toggling for the given number of seconds from now; a later call replaces the earlier
    /// end time.
    /// </summary>
    public void forceUpdate (float seconds)
    {
        timeToStopUpdate = Time.time + seconds;
    }
}
