using UnityEngine;
using Network.Messages;

namespace Furniture
{
    /// <summary>
    /// A pet farm furniture piece: the pet raised in it (HomeManager's farming pets) and its
    /// idle animation, played while the home screen shows the farm.
    /// </summary>
    public class FurnitureBreed : FurnitureBase
    {
        private FarmingPet m_pet;
        private bool m_playing;

        public FurnitureBreed(FurnitureInfo info) : base(info)
        {
            m_isInteractive = true;
            m_isBreed = true;
            if (m_uid != 0)
            {
                foreach (FarmingPet pet in HomeManager.Instance.listBreedPet)
                {
                    if (pet.m_itemUid == m_uid)
                    {
                        SetBreedInfo(pet);
                        break;
                    }
                }
            }
        }

        /// <summary>Whether a pet is raised in the piece.</summary>
        public bool HasBreed
        {
            get { return m_pet != null && m_pet.m_petID != 0; }
        }

        public FarmingPet BreedInfo
        {
            get { return m_pet; }
        }

        /// <summary>Touched in the home: the farm screen of the pet raised in it.</summary>
        public override void OnFurnitureSelected()
        {
            base.OnFurnitureSelected();
            if (HasBreed)
            {
                BreedPanel.Open(m_uid, m_pet.m_petID);
            }
        }

        public void SetBreedInfo(FarmingPet pet)
        {
            m_pet = pet;
            if (m_playing)
            {
                StartAnimation();
            }
        }

        /// <summary>The pet left the farm piece.</summary>
        public void RemoveBreedInfo()
        {
            m_pet = null;
            StopAnimation();
        }

        public void StartAnimation()
        {
            m_playing = true;
            if (m_skin != null && m_skin.Root != null)
            {
                Animation anim = m_skin.Root.GetComponentInChildren<Animation>();
                if (anim != null && HasBreed)
                {
                    anim.Play();
                }
            }
        }

        public void StopAnimation()
        {
            m_playing = false;
            if (m_skin != null && m_skin.Root != null)
            {
                Animation anim = m_skin.Root.GetComponentInChildren<Animation>();
                if (anim != null)
                {
                    anim.Stop();
                }
            }
        }
    }
}
