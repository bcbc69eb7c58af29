using UnityEngine;

/// <summary>
/// Marks which Faction this object belongs to; it has no behaviour of its own.
/// </summary>
public class TeamDisposition : MonoBehaviour
{
    public Faction faction;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
