using UnityEngine;

public class TestMove : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Moves 0.001 units per frame, so speed depends on frame rate.
        var pos = transform.position;
        pos.x += 0.001f;
        transform.position = pos;
    }
}
