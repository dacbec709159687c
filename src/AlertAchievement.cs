using UnityEngine;

/// <summary>
/// The achievement alert box. UIController.showAlertAchievement fills its children and plays its
/// Animator.
/// </summary>
public class AlertAchievement : MonoBehaviour
{
}
