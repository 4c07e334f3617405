/*
 * Explicit values 1 to 5, so a default (zero) value matches no member.
 */
using UnityEngine;

public enum CharaAttackTypeFilterValue
{
    Normal = 1,
    Flying = 2,
    Antiair = 3,
    Dual = 4,
    DualFly = 5,
}
