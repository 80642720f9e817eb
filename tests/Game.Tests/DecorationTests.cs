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
    
        [Fact]
        public void TheFallingShipFliesToTheWreckThenHides()
        {
            Fixture.Load("JunglePlanet_Forest");
            Transform ship = Object.FindObjectOfType<SpaceShipFallBG>().transform.Find("Ship");
            Vector3 start = ship.parent.Find("ShipStart").position, wreck = ship.parent.Find("Wreck").position;
            bool flew = false;
            for (int frame = 0; frame < 8 * 60 && !(flew && !ship.gameObject.activeSelf); frame++)
            {
                EngineHost.Frame();
                if (!ship.gameObject.activeSelf) continue;
                Assert.InRange(ship.position.x, start.x, wreck.x);
                flew = true;
            }
            Assert.True(flew, "the ship should have set off within the blinking delay");
            Assert.False(ship.gameObject.activeSelf);
            Assert.Equal(wreck, ship.position);
        }
    }
}
