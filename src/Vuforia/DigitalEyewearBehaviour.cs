/*
 * Exposes a lazily cached static Instance. The first access searches the scene with
 * FindObjectOfType, and later accesses reuse the result.
 */
using UnityEngine;

namespace Vuforia {
		public class DigitalEyewearBehaviour : DigitalEyewearAbstractBehaviour {
				
				#region PUBLIC_MEMBER_PROPERTIES
				
				public static DigitalEyewearBehaviour Instance
				{
						get {
								// Unity's overloaded equality makes a destroyed cached instance
								// compare equal to null, so the scene is searched again.
								if (mDigitalEyewearBehaviour == null){
										mDigitalEyewearBehaviour = FindObjectOfType<DigitalEyewearBehaviour>();
								}
								return mDigitalEyewearBehaviour;
						}
				}
				#endregion // PUBLIC_MEMBER_PROPERTIES		
				

				
				#region PRIVATE_MEMBER_VARIABLES
				
				private static DigitalEyewearBehaviour mDigitalEyewearBehaviour = null;
				
				#endregion	//PRIVATE_MEMBER_VARIABLES
		}
}
