/*
 * Values 0 to 5 plus OTHER at -1; OSO is zero and so the default.
 */
using UnityEngine;

public enum CharaGroupFilterValue
{
    OTHER = -1
    ,
    OSO    = 0
    ,
    KARA   = 1
    ,
    CHORO  = 2
    ,
    ICHI   = 3
    ,
    JUSHI  = 4
    ,
    TODO   = 5,
}
