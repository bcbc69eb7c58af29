/*
 * Fires each GunNew found at Awake as a standalone test without networking. Awake collects the
 * guns, and Start activates them, disables GunNew's update loop and removes their network
 * components. Update then shoots each gun whenever its cooldown allows and draws a red line along
 * its aim.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class OfflineGunShooter : MonoBehaviour
{
    public List<GunNew> guns = new List<GunNew>();

    private void Awake()
    {
        Object[] mbs = FindObjectsOfType(typeof(MonoBehaviour));
        for (int i = 0; i < mbs.Length; i++)
        {
            GunNew gun = ((MonoBehaviour)mbs[i]).GetComponent<GunNew>();
            if (gun != null)
            {
                // Several behaviours on one object return the same GunNew, so the Contains check
                // keeps each gun once.
                if (guns.Contains(gun) == false)
                {
                    guns.Add(gun);
                }
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < guns.Count; i++)
        {
            guns[i].gameObject.SetActive(true);

            GunNew gNew = guns[i].GetComponent<GunNew>();
            // Disabling stops GunNew.Update from attaching and toggling the collider, while
            // hasCoolDown and shoot still work as direct calls.
            gNew.enabled = false;

            Destroy(guns[i].GetComponent<NetworkTransform>());
            Destroy(guns[i].GetComponent<NetworkIdentity>());
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < guns.Count; i++)
        {
            if (guns[i].hasCoolDown() == true)
            {
                // Without authority the bullets deal no damage, and a zero damage mask leaves only
                // wall layers in their hit mask.
                guns[i].shoot(false, 0);
            }

            Vector2 debugDir = (guns[i].transform.rotation * Vector3.right);
            Debug.DrawLine(guns[i].getMuzzle(), guns[i].getMuzzle() + debugDir * 100, Color.red);
        }
    }
}
