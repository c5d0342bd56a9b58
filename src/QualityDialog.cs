/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using UnityEngine.Playables;

public class QualityDialog : MonoBehaviour
{
}
