using UnityEngine;

public class TilePrefab : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Logs once when each instance starts, to show it was spawned.
        Debug.Log("Start from tile prefab");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
