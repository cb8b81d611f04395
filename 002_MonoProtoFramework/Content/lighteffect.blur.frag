// lighteffect pass 1: one direction of the Gaussian blur. SetBlurEffectParameters fills the 15 taps:
// the centre, then +/- pairs along (dx, dy), with weights that add up to one.
uniform sampler2D SpriteTexture;
uniform vec4 SampleWeights[15];
uniform vec4 SampleOffsets[15];
varying vec4 vTexCoord0;

void main()
{
    vec4 color = vec4(0.0);
    for (int i = 0; i < 15; i++)
        color += texture2D(SpriteTexture, vTexCoord0.xy + SampleOffsets[i].xy) * SampleWeights[i].x;
    gl_FragColor = color;
}
