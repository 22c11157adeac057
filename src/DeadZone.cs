/*
 * Only checks entering 2D triggers for a LifeObj component and returns when none is present.
 */
using UnityEngine;

public class DeadZone : MonoBehaviour
{
    void Start () 
    {
        
    }
    void Update () 
    {
    }
    void OnTriggerEnter2D(Collider2D other) 
    {
        LifeObj lifeObj = other.GetComponent<LifeObj> ();
        if (lifeObj == null) 
        {
            return;
        }
    }
}
