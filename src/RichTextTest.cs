using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds a serialized Text reference and does nothing else.
/// </summary>
public class RichTextTest : MonoBehaviour
{
    [SerializeField] 
    private Text textField;
    
    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
    }
}
