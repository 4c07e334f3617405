/*
 * Interface for receiving a Vector2 pointer position change and a pointer exit.
 */
using UnityEngine;

public interface IAbilityDragAreadDelegate
{
    void OnChangePointer(Vector2 position);
    void OnExitPointer();
}
