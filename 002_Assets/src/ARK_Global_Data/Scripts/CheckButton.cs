using UnityEngine;

// 絞り込みの「すべて」のチェックボタン
public class CheckButton : BaseCharaFilterCheckButton
{
}
