// The platformer levels: what their scene files hold, made in code.
using Platformer.Background;
using Spine.Unity;
using UnityEngine;

namespace GamePlayer
{
    public static class PlatformerLevels
    {
        public static void JunglePlanetForest()
        {
            Build.MainCamera(6f);
            Background();
        }

        /// <summary>The parallax layers and the decoration that moves by itself.</summary>
        static void Background()
        {
            GameObject root = Build.Object("Background");
            var layers = root.AddComponent<BackgroundPlatformer>();
            layers.BGLayers = new[] { Layer(root, "FarLayer", 0.5f, 0.2f), Layer(root, "NearLayer", 0.2f, 0f) };

            SpriteRenderer glow = Build.Sprite("GlowingPlant", root.transform, -3f, -2f);
            var scale = glow.gameObject.AddComponent<EndlessScale>();
            scale.minimalScale = 0.5f;
            scale.mainRendere = glow;

            Build.Sprite("Fan", root.transform, 3f, 2f).gameObject.AddComponent<EndlessRotation>();

            SpriteRenderer lamp = Build.Sprite("Lamp", root.transform, 0f, 3f);
            lamp.gameObject.AddComponent<LightBlinking>().Set("delayTime", 3f).elements.Add(
                new LightBlinking.LightBlinkingElement { renderer = lamp, toggleColor = new Color(1f, 0.8f, 0.3f) });
            FallingShip(root.transform);
        }

        /// <summary>A ship that now and then falls on the far side and blows up as the wreck's Spine animation.</summary>
        static void FallingShip(Transform root)
        {
            GameObject fall = Build.Object("ShipFall", root);
            GameObject wreck = Build.Object("Wreck", fall.transform, 6f, -3f);
            GameObject ship = Build.Sprite("Ship", fall.transform, -6f, 4f).gameObject;
            ship.SetActive(false);
            fall.AddComponent<SpaceShipFallBG>().Set("delayTime", 4f).Set("skeletonAnimation", wreck.AddComponent<SkeletonAnimation>())
                .Set("startPosition", Build.Object("ShipStart", fall.transform, -6f, 4f).transform).Set("spaceShip", ship.transform);
        }

        static BackgroundPlatformer.BackgroundPlatformerParams Layer(GameObject root, string name, float cameraOffset, float scrollSpeed)
        {
            GameObject layer = Build.Object(name, root.transform);
            for (int i = -1; i <= 1; i++) Build.Sprite(name + "Tile", layer.transform, i * 20f, 0f, 20f, 12f);
            return new BackgroundPlatformer.BackgroundPlatformerParams()
                .Set("spritesParent", layer.transform).Set("scaleOffsetCamera", new Vector2(cameraOffset, 0f)).Set("scrollSpeed", scrollSpeed);
        }
    }
}
