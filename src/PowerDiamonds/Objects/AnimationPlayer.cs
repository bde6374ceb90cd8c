/*
 * Owns one prebuilt animation for each of the 11 type slots and keeps a list of those currently in
 * play, which it updates each frame. Animations load on demand from the content manager that
 * manager.ContentByName returns for "winanimation". Callers add animations by type or from pay
 * lines, then call StartLoading or LoadAnimationDirect before the animations run. UnLoadContent
 * disables them and, on low-memory devices, releases them. LoadAll preloads everything on other
 * devices, after which both per-list loading and releasing stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Interfaces;
using PowerDiamonds.Logic;
using RENNONEX.Core.Widgets;
using PowerDiamonds.Reels;

namespace PowerDiamonds.Objects
{
    public class AnimationPlayer : Widget
    {
        public int Multiplier = 1;

        private bool allLoaded = false;
        /// <summary>
        /// Static, so while any player is inside StartLoading, every player's Update returns early.
        /// </summary>
        private static bool isLoading = false;

        /// <summary>
        /// Indexed directly by the type's integer value, 0 through 10, with no offset.
        /// </summary>
        private SlotAnimation[] animations = new SlotAnimation[11];

        private List<SlotAnimation> updateList = new List<SlotAnimation>();
        private List<SlotAnimation> loadList = new List<SlotAnimation>();

        public AnimationPlayer(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            CreateAnimations();
        }

        public override void Update(GameTime gameTime)
        {
            if (isLoading)
            {
                return;
            }

            // Only enabled animations advance. Ones that finished or were never enabled stay in
            // the list untouched.
            foreach(SlotAnimation ani in updateList)
            {
                if (ani.Enabled)
                {
                    ani.Update(gameTime);
                }
            }
        }

        public override void UnLoadContent()
        {
            UnloadAnimations();
            base.UnLoadContent();
        }

        public void AddAnimation(SlotAnimationType aniType)
        {
            SlotAnimation ani = GetAnimation(aniType);

            // The Contains check stops an animation from being updated twice per frame when
            // several pay lines ask for the same type.
            if (!updateList.Contains(ani))
            {
                updateList.Add(ani);
            }
        }

        public void AddFromPayLines(PayLines lines, Slotmachine slotmachine)
        {
            List<SlotAnimationType> list = new List<SlotAnimationType>();

            // The pay lines fill the list, possibly with repeats, which AddAnimation collapses.
            lines.ToAnimationList(list, slotmachine);

            foreach (var type in list)
            {
                AddAnimation(type);
            }
        }

        public SlotAnimation GetAnimation(SlotAnimationType aniType)
        {
            // A type outside 0..10 throws IndexOutOfRangeException.
            return animations[(int)aniType];
        }

        public void StartLoading()
        {
            // Skipped once LoadAll has run, and when nothing has been added since the last unload.
            if (!allLoaded && updateList.Count > 0)
            {
                isLoading = true; 

                foreach (SlotAnimation ani in updateList)
                {
                    // Animations that are already loaded are not loaded again, for example ones
                    // kept from an earlier round on a normal device.
                    if (!ani.isLoaded)
                    {
                        ani.LoadContent(manager.ContentByName("winanimation"));
                        RemoveFromLoadList(ani);
                    }
                }

                isLoading = false;
            }
        }

        public void LoadAnimationDirect(SlotAnimationType aniType)
        {
            SlotAnimation ani = GetAnimation(aniType);

            if (!ani.isLoaded)
            {
                ani.LoadContent(manager.ContentByName("winanimation"));
                RemoveFromLoadList(ani);
            }
        }

        public void LoadAll()
        {
            if (manager.IsLowMemoryDevice)
            {
                return;
            }

            // Loads every slot regardless of isLoaded. allLoaded then makes StartLoading a no-op
            // and stops UnloadAnimations from releasing textures.
            for (int i = animations.GetLowerBound(0); i <= animations.GetUpperBound(0); i++)
            {
                animations[i].LoadContent(manager.ContentByName("winanimation"));
            }

            allLoaded = true;
        }

        public void LoadNextFromLoadList()
        {
            if (loadList.Count > 0)
            {
                int index = 0;

                // Takes the oldest entry and drops it whether or not it needed loading, so one
                // call loads at most one animation.
                SlotAnimation ani = loadList[index];

                if (!ani.IsLoaded)
                {
                    ani.LoadContent(manager.ContentByName("winanimation"));
                }

                loadList.RemoveAt(index);
            }
        }

        public void UnloadAnimations()
        {
            foreach (SlotAnimation ani in updateList)
            {
                // Disabling resets each animation's frame, elapsed time and loop state, so a later
                // round starts again from StartIndex.
                ani.Enabled = false;

                // On normal devices the textures are kept, so a later round can reuse them without
                // reloading.
                if (manager.IsLowMemoryDevice && !allLoaded)
                {
                    ani.ReleaseContent();
                }
            }

            // Only the active list is cleared; the animation objects in the array are reused.
            updateList.Clear();
        }

        protected void CreateAnimations()
        {
            for (int i = animations.GetLowerBound(0); i <= animations.GetUpperBound(0); i++)
            {
                // Calls the factory for every slot, the glow border types included.
                animations[i] = AnimationFactory.CreateAnimation((SlotAnimationType)i, manager);
            }
        }

        protected void RemoveFromLoadList(SlotAnimation animation)
        {
            if (loadList.Contains(animation))
            {
                loadList.Remove(animation);
            }
        }
    }
}
