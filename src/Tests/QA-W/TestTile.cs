using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

public class TestTile : MonoBehaviour
{
    public TilemapGroup tg;
    // Start is called before the first frame update
    void Start()
    {
        // Logs once on start to show the component is running.
        Debug.Log("Test");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
