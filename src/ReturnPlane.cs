using UnityEngine;

public class ReturnPlane : MonoBehaviour
{
    [SerializeField] Vector3 _returnPosition;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            // Only the position is moved; rotation and any Rigidbody velocity are kept.
            other.transform.position = _returnPosition;
        }
    }
}
