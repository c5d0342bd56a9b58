/*
 * On Awake, gathers the instance methods declared directly on the runtime type, non-public first
 * and then public, and invokes each one marked with FactorySetter as a parameterless Action. The
 * setter shown installs a VuforiaBehaviourComponentFactory as the shared BehaviourComponentFactory
 * instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the component factory initializations
    /// </summary>
    public class ComponentFactoryStarterBehaviour : MonoBehaviour
    {
        void Awake()
        {
            var functions = GetType().GetMethods(BindingFlags.NonPublic | 
                                                 BindingFlags.Instance | 
                                                 BindingFlags.DeclaredOnly).ToList ();
            functions.AddRange(GetType().GetMethods(BindingFlags.Public | 
                                                    BindingFlags.Instance | 
                                                    BindingFlags.DeclaredOnly));
            
            foreach (var method in functions)
            {
                foreach (var attribute in method.GetCustomAttributes(true))
                {
                    if (attribute is FactorySetter)
                    {
                        // A marked method must return void and take no parameters; otherwise
                        // CreateDelegate throws rather than returning null.
                        var factorySetter = (Delegate.CreateDelegate(typeof(Action), this, method)) as Action;
                        if (factorySetter != null)
                        {
                            factorySetter();
                        }
                    }
                }
            }
        }

        [FactorySetter]
        void SetBehaviourComponentFactory()
        {
            Debug.Log("Setting BehaviourComponentFactory");
            // Instance is assigned on the type itself, so every later reader of
            // BehaviourComponentFactory.Instance gets this factory.
            BehaviourComponentFactory.Instance = new VuforiaBehaviourComponentFactory();
        }
    }
}
