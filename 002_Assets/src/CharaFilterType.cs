/*
 * Three categories numbered 0 to 2; RARE is zero and so the default.
 */
using UnityEngine;

public enum CharaFilterType
{
    RARE = 0,
    CHARA_GROUP = 1,
    ATTACK_TYPE = 2,
}
