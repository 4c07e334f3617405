/*
 * Three values 0 to 2; ONE_TWO is zero and so the default.
 */
using UnityEngine;

public enum CharaRareFilterValue
{
    ONE_TWO = 0,
    THREE = 1,
    FOUR = 2,
}
