/*
 * Makes a container door interactable. It shows an Open or Close prompt based on isOpen, and
 * OnInteraction flips isOpen and drives the animator's open bool. Hook identifies a door by its
 * index in InstanceTracker's list, so registering in OnEnable and removing in OnDisable keep that
 * lookup current.
 */
using RoR2;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Networking;

namespace Builder
{
    internal class ContainerInteraction : NetworkBehaviour, IInteractable, IDisplayNameProvider
    {
        public Animator animator;
        /// <summary>
        /// Starts closed. GetContextString reads it for the prompt, and each toggle copies it into
        /// the animator.
        /// </summary>
        public bool isOpen = false;
        
        private void OnEnable()
        {
            animator = GetComponentInChildren<Animator>();
            InstanceTracker.Add(this);
        }

        private void OnDisable()
        {
            InstanceTracker.Remove(this);
        }
        
        public string GetContextString([NotNull] Interactor activator)
        {
            if (isOpen)
            {
                return "Close";
            }
            else
            {
                return "Open";
            }
        }

        /// <summary>
        /// Does nothing here; the door only toggles when OnInteraction is called.
        /// </summary>
        public void OnInteractionBegin([NotNull] Interactor activator)
        {
            
        }

        public void OnInteraction()
        {
            isOpen = !isOpen;
            if (animator)
            {
                animator.SetBool("open", isOpen);
            }
        }

        public Interactability GetInteractability([NotNull] Interactor activator)
        {
            return Interactability.Available;
        }

        public bool ShouldIgnoreSpherecastForInteractibility([NotNull] Interactor activator)
        {
            return false;
        }

        public bool ShouldShowOnScanner()
        {
            return false;
        }

        public string GetDisplayName()
        {
            return "Container Door";
        }
    }
}
