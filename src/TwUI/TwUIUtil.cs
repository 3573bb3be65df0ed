using System;
using System.Collections.Generic;
using UnityEngine;

namespace TwUI
{
    /// <summary>
    /// Panel depths, dialog mask backgrounds and sprite frame animations for TwUIRoot.
    /// </summary>
    internal static class TwUIUtil
    {
        /// <summary>
        /// The deepest UIPanel depth under go, or 0 when it has none.
        /// </summary>
        public static int GetMaxTargetDepth(GameObject go, bool includeInactive)
        {
            int depth = 0;
            foreach (UIPanel panel in go.GetComponentsInChildren<UIPanel>(includeInactive))
            {
                depth = Math.Max(depth, panel.depth);
            }
            return depth;
        }

        /// <summary>
        /// Moves the panels under go so the lowest one stands at depth, keeping their order and
        /// gaps, and returns the depth of the highest one.
        /// </summary>
        public static int SetTargetMinPanel(GameObject go, int depth)
        {
            List<UIPanel> panels = new List<UIPanel>(go.GetComponentsInChildren<UIPanel>(true));
            if (panels.Count == 0)
            {
                return depth;
            }
            panels.Sort((a, b) => a.depth.CompareTo(b.depth));
            int min = panels[0].depth;
            foreach (UIPanel panel in panels)
            {
                panel.depth = depth + panel.depth - min;
            }
            return panels[panels.Count - 1].depth;
        }

        /// <summary>
        /// Puts a sprite with a collider behind the dialog's widgets, twice the screen in size so
        /// it covers the screen at any UI scale: clicks stop there, and ALPHA_MASK dims the scene.
        /// </summary>
        public static void AddColliderBgToTarget(GameObject go, UIAtlas atlas, string spriteName, DlgColliderMode mode)
        {
            GameObject bg = NGUITools.AddChild(go);
            bg.name = "ColliderBg";
            UISprite sprite = bg.AddComponent<UISprite>();
            sprite.atlas = atlas;
            sprite.spriteName = spriteName;
            sprite.depth = -1;
            sprite.width = Screen.width * 2;
            sprite.height = Screen.height * 2;
            sprite.color = mode == DlgColliderMode.ALPHA_MASK ? new Color(0, 0, 0, 0.5f) : new Color(0, 0, 0, 0);
            bg.AddComponent<BoxCollider>();
            NGUITools.UpdateWidgetCollider(bg);
        }

        /// <summary>
        /// Plays the atlas sprites whose names start with prefix on target, frameRate frames a
        /// second; loop starts again at the first, else the last one stays.
        /// </summary>
        public static TUISprite AddSpriteAnim(GameObject target, UIAtlas atlas, string prefix, int frameRate, bool loop)
        {
            UISprite sprite = target.GetComponent<UISprite>();
            if (sprite == null)
            {
                sprite = target.AddComponent<UISprite>();
            }
            sprite.atlas = atlas;
            TUISprite tSprite = target.GetComponent<TUISprite>();
            if (tSprite == null)
            {
                tSprite = target.AddComponent<TUISprite>();
            }
            UISpriteAnimation anim = target.GetComponent<UISpriteAnimation>();
            if (anim == null)
            {
                anim = target.AddComponent<UISpriteAnimation>();
            }
            anim.namePrefix = prefix;
            anim.framesPerSecond = frameRate;
            anim.loop = loop;
            anim.RebuildSpriteList();
            return tSprite;
        }

        public static void RemoveSpriteAnim(GameObject target)
        {
            UISpriteAnimation anim = target.GetComponent<UISpriteAnimation>();
            if (anim != null)
            {
                UnityEngine.Object.Destroy(anim);
            }
        }
    }
}
