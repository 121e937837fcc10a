using UnityEngine;

public class TestSpawner : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Logs every 2D trigger entry, whichever collider enters.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        Debug.Log("triggered");
    }
}
