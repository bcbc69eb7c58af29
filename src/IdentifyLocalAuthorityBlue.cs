/*
 * Tints this object's sprite blue every frame while this client has authority over it, and white
 * otherwise.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class IdentifyLocalAuthorityBlue : NetworkBehaviour
{

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (hasAuthority == true)
        {
            GetComponent<SpriteRenderer>().color = Color.blue;
        }
        else
        {
            GetComponent<SpriteRenderer>().color = Color.white;
        }
    }
}
