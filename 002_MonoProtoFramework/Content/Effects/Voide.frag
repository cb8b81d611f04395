// Voide: the star target rippled both ways by a wave moving with time, its phase taken at the
// world place (uv + scrollOffset) so the ripple stays with the world as the camera moves.
uniform sampler2D SpriteTexture;
uniform vec4 time;
uniform vec4 scrollOffset;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 world = uv + scrollOffset.xy;
    uv += vec2(sin(world.y * 20.0 + time.x), sin(world.x * 20.0 + time.x)) * 0.01;
    gl_FragColor = texture2D(SpriteTexture, uv) * vFrontColor;
}
