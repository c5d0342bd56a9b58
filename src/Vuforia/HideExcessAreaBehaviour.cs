/*
 * Concrete component for the abstract Vuforia excess-area hiding behaviour; adds nothing.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Vuforia {
public class HideExcessAreaBehaviour : HideExcessAreaAbstractBehaviour
{
}
}
