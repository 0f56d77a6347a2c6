/*
 * Card kinds, where Unit has value 0 and Action has value 1.
 */
using UnityEngine;

public enum CardType
{
 Unit, //0
 Action //1
}
