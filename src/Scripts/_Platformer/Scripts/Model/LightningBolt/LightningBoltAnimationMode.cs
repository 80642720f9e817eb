/*
 * Animation modes for a lightning bolt: none, random, loop or ping-pong.
 */
namespace Platformer
{
    public enum LightningBoltAnimationMode
    {
        None,
        Random,
        Loop,
        PingPong
    }
}//namespace
