using UnityEngine;

public class NPCControlNetView : CharacterControlNetBase
{
    /// <summary>
    /// NPC variant of the base control; it adds only this target position.
    /// </summary>
    public Vector2 straightToPosition = Vector2.zero;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
