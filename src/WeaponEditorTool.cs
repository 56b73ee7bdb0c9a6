using UnityEngine;

/// <summary>
/// Holds no state and has empty Start and Update, so attaching it has no effect at run time.
/// </summary>
public class WeaponEditorTool : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
