using UnityEngine;

public enum CharaAttackTypeFilterValue
{
    Normal = 1,
    Flying = 2,
    Antiair = 3,
}
