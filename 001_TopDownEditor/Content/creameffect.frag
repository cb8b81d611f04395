// creameffect: the trail mask, averaged over the four taps `pixel` (1/128) away so the dots run
// together, covers with the tint colour (premultiplied, as BlendState.AlphaBlend expects).
uniform sampler2D SpriteTexture;
uniform vec4 pixel;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec2 uv = vTexCoord0.xy;
    float d = pixel.x;
    float mask = (texture2D(SpriteTexture, uv + vec2(-d, -d)).r + texture2D(SpriteTexture, uv + vec2(d, -d)).r
                + texture2D(SpriteTexture, uv + vec2(-d, d)).r + texture2D(SpriteTexture, uv + vec2(d, d)).r) * 0.25;
    gl_FragColor = vFrontColor * mask;
}
