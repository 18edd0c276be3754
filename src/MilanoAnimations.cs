/*
 * Spins two holograms about their vertical axis at 10 degrees per second in opposite directions,
 * independent of frame rate.
 */
using UnityEngine;

public class MilanoAnimations : MonoBehaviour
{
    public GameObject holoa;
    public GameObject holob;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        holoa.transform.Rotate(0,Time.deltaTime * 10,0 );
        holob.transform.Rotate(0,  -Time.deltaTime * 10, 0);
    }
}
