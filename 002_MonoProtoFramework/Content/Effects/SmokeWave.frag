// SmokeWave: each pixel row shifted sideways by up to two pixels by a wave moving with time,
// kept inside the source rectangle.
uniform sampler2D SpriteTexture;
uniform vec4 time;
uniform vec4 textureSize;
uniform vec4 source;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec2 pixel = vTexCoord0.xy * textureSize.xy;
    pixel.x += sin(pixel.y / 6.0 + time.x) * 2.0;
    pixel = clamp(pixel, source.xy, source.xy + source.zw - 0.5);
    gl_FragColor = texture2D(SpriteTexture, pixel / textureSize.xy) * vFrontColor;
}
