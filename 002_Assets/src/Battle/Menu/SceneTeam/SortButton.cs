/*
 * A character filter check button that also carries a numeric sort id.
 */
using UnityEngine;
using UnityEngine.UI;

public class SortButton : BaseCharaFilterCheckButton
{
    public int sortId;
}
