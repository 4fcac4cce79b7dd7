using UnityEngine;

public class LoadingIndicator : MonoBehaviour
{
	float speed = 200;
	
	// Update is called once per frame
    void Update()
    {     
        // Spins about Z at 200 degrees per second, independent of frame rate through deltaTime.
        transform.Rotate(0, 0, speed * Time.deltaTime);
	}
}
