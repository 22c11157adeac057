/*
 * Plain data holder for a reward's direction, angle, value, position and half-length; it has no
 * behaviour.
 */
using UnityEngine;

public class RewardItemVO
{
    public Vector3 Direction;
    public float Angle;
    public int RewardValue;
    public Vector3 pos;
    public float halfLength;

}
