/*
 * Declares an internal class with no members or behavior.
 */
using UnityEngine;
using DG.Tweening;


internal class ItemUtil
{
}
