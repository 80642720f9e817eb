using Platformer.Background;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DecorationTests
    {
        [Fact]
        public void EndlessScaleStaysWithinItsLimitsAndReverses()
        {
            Fixture.Load("JunglePlanet_Forest");
            var scale = Object.FindObjectOfType<EndlessScale>();
            float step = Mathf.Abs(scale.speed) * EngineHost.FrameTime, last = scale.transform.localScale.x;
            bool grew = false, shrank = false;
            for (int frame = 0; frame < 300; frame++)
            {
                EngineHost.Frame();
                float x = scale.transform.localScale.x;
                Assert.InRange(x, scale.minimalScale - 2 * step, scale.maximumScale + 2 * step);
                grew |= x > last;
                shrank |= x < last;
                last = x;
            }
            Assert.True(grew && shrank, "the scale should turn back at its limits");
        }
    }
}
