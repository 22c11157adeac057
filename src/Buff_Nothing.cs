/*
 * A Buff subclass that adds nothing, so it behaves exactly like the base Buff.
 */
using UnityEngine;

class Buff_Nothing : Buff
{
}
