/*
 * Fades a set of UI images in, then out, once per StartEffect call. Update drives a small state
 * machine in which update_function_ holds the current phase: fade-in, fade-out, or null when idle.
 * Both phases share total_amimation_time_, which advances by delta time divided by game_speed and
 * stands still while the battle is paused or has ended.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BattleProgressAlert : MonoBehaviour {
  [SerializeField] private List<Image> list_images_;

  private static readonly float kBlinkOnDuration = 0.1f;
  private static readonly float kBlinkOffDuration = 0.2f;

  private System.Action<float> update_function_;

  private float total_amimation_time_;

  /// <summary>
  /// A call made while a blink is running is ignored. The effect can only start again once the
  /// fade-out has set update_function_ back to null.
  /// </summary>
  public void StartEffect() {
    if (update_function_ != null) {
      return;
    }
    total_amimation_time_ = 0;
    update_function_ = this.Update_BlinkOn;
  }

  private bool IsPaused() {
    if (GlobalData.Get().BattlePause) {
      return true;
    }
    if (GlobalData.Get().gameEndFlag) {
      return true;
    }
    return false;
  }

  private void Update_BlinkOn(float delta_time) {
    float alpha = Mathf.Min(total_amimation_time_ / kBlinkOnDuration, 1);

    UpdateImageAlpha(alpha);

    total_amimation_time_ += delta_time;
    if (kBlinkOnDuration <= total_amimation_time_) {
      total_amimation_time_ = 0;
      // Runs the first fade-out step at once, with elapsed time 0 and so alpha 1, so no frame
      // falls between the two phases.
      Update_BlinkOff(0);
      update_function_ = Update_BlinkOff;
    }
  }

  private void Update_BlinkOff(float delta_time) {
    float alpha = Mathf.Max(1 - total_amimation_time_ / kBlinkOffDuration, 0);

    UpdateImageAlpha(alpha);

    total_amimation_time_ += delta_time;
    if (kBlinkOffDuration <= total_amimation_time_) {
      UpdateImageAlpha(0);
      update_function_ = null;
    }
  }

  private void UpdateImageAlpha(float alpha) {
    foreach (var image in list_images_) {
      var color = image.color;
      color.a = alpha;
      image.color = color;
    }
  }

  void Update() {
    if (IsPaused()) {
      return;
    }
    if (update_function_ != null) {
      float delta_time = Time.deltaTime / GlobalData.Get().game_speed;
      update_function_(delta_time);
    }
  }
}
