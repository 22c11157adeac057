using UnityEngine;

/// <summary>
/// Destroys its own GameObject once time seconds of scaled frame time have passed.
/// </summary>
public class DeleteMySelf : MonoBehaviour {

    public float time = 1.0f;

	// Update is called once per frame
	void Update () {
        // Uses scaled time, so the countdown pauses when timeScale is 0. A time of 0 or less
        // destroys on the first Update.
        time -= Time.deltaTime;
        if (time <= 0.0f)
        {
            Destroy(gameObject);
        }
	}
}
