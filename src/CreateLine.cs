using UnityEngine;

public class CreateLine : MonoBehaviour
{
    private LineRenderer Line;
    public GameObject PositionA;
    public GameObject PositionB;

    // Start is called before the first frame update
    void Start()
    {
        // LineRenderer must be on this same GameObject.
        Line = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Needs the LineRenderer to hold at least two positions.
        Line.SetPosition(0, PositionA.transform.position);
        Line.SetPosition(1, PositionB.transform.position);
    }
}
