using UnityEngine;

namespace Cynora.GUI.nGUI
{
    /// <summary>
    /// Builds widgets from code: sprites and labels under a parent, anchoring a widget to its
    /// parent's edges, and the pulsing highlight ("vibration") drawn around a button to point the
    /// player at it.
    /// </summary>
    public static class UIHelpers
    {
        private const string RECTANGULAR_VIBRATION_SPRITE = "img_vibration_rectangular";
        private const string CIRCULAR_VIBRATION_SPRITE = "img_vibration_circular";
        private const float VIBRATION_DURATION = 0.5f;

        public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string name, string spriteName, int width, int height)
        {
            UISprite sprite = NGUITools.AddSprite(parent, atlas, spriteName);
            sprite.name = name;
            sprite.width = width;
            sprite.height = height;
            return sprite;
        }

        public static UILabel AddLabel(GameObject parent, string name, Font font, int fontSize, int width, int height, int depth)
        {
            UILabel label = NGUITools.AddWidget<UILabel>(parent);
            label.name = name;
            label.ambigiousFont = font;
            label.fontSize = fontSize;
            label.width = width;
            label.height = height;
            label.depth = depth;
            return label;
        }

        /// <summary>
        /// Sizes and places the widget so that its edges lie at the given offsets from the edges of
        /// the parent's widget (a parent without a widget counts as a point). For example, offsets
        /// -40, 40, 150, 50 on a 100 x 100 parent give a 180 x 0 widget whose centre is 100 above
        /// the parent's.
        /// </summary>
        public static void AnchorObject(UIWidget widget, Transform parent, int left, int right, int bottom, int top)
        {
            UIWidget parentWidget = parent.GetComponent<UIWidget>();
            float halfWidth = parentWidget == null ? 0f : parentWidget.width / 2f;
            float halfHeight = parentWidget == null ? 0f : parentWidget.height / 2f;

            float x0 = -halfWidth + left, x1 = halfWidth + right;
            float y0 = -halfHeight + bottom, y1 = halfHeight + top;

            widget.width = Mathf.RoundToInt(x1 - x0);
            widget.height = Mathf.RoundToInt(y1 - y0);
            widget.transform.position = parent.position + new Vector3((x0 + x1) / 2f, (y0 + y1) / 2f, 0f);
        }

        public static GameObject AddRectangularVibrationAnimation(Transform parent, int height, int width)
        {
            return AddVibration(parent, RECTANGULAR_VIBRATION_SPRITE, height, width, UITweener.Style.Loop);
        }

        public static GameObject AddCircularVibrarionAnimation(Transform parent, int height, int width)
        {
            return AddVibration(parent, CIRCULAR_VIBRATION_SPRITE, height, width, UITweener.Style.Loop);
        }

        /// <summary>
        /// The circular highlight pulses once and then stays.
        /// </summary>
        public static GameObject AddCircularSingleVibrarionAnimation(Transform parent, int height, int width)
        {
            return AddVibration(parent, CIRCULAR_VIBRATION_SPRITE, height, width, UITweener.Style.Once);
        }

        /// <summary>
        /// A highlight sprite above the parent's widgets that grows from the parent's size while
        /// fading out.
        /// </summary>
        private static GameObject AddVibration(Transform parent, string spriteName, int height, int width, UITweener.Style style)
        {
            UISprite parentSprite = parent.GetComponent<UISprite>();
            UISprite sprite = AddSprite(parent.gameObject, parentSprite == null ? null : parentSprite.atlas, "Vibration Effect", spriteName, width, height);

            TweenScale scale = sprite.gameObject.AddComponent<TweenScale>();
            scale.from = Vector3.one;
            scale.to = Vector3.one * 1.2f;
            scale.duration = VIBRATION_DURATION;
            scale.style = style;
            scale.PlayForward();

            TweenAlpha alpha = sprite.gameObject.AddComponent<TweenAlpha>();
            alpha.from = 1f;
            alpha.to = 0f;
            alpha.duration = VIBRATION_DURATION;
            alpha.style = style;
            alpha.PlayForward();

            return sprite.gameObject;
        }
    }
}
