/*
 * Names the available waveform shapes, from sine and square to random and Perlin noise.
 */
namespace Prime31
{
	public enum SLKWaveFunctions
	{
		Sin,
		Triangle,
		Square,
		SawTooth,
		IntertedSawTooth,
		Random,
		PerlinNoise
	}
}
