// Portal: shows the portal up to height value from the bottom; the edge is broken up by the
// dissolve noise in OtherTexture, drifting down with time. bottomLeft, bottomRight and bigPortal
// are set by Component_Portal; this plain form draws all portals alike.
uniform sampler2D SpriteTexture;
uniform sampler2D OtherTexture;
uniform vec4 value;
uniform vec4 time;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec2 uv = vTexCoord0.xy;
    vec4 color = texture2D(SpriteTexture, uv) * vFrontColor;
    float noise = texture2D(OtherTexture, fract(uv + vec2(0.0, time.x * 0.005))).r;
    float shown = step((1.0 - uv.y) + noise * 0.1, value.x * 1.1);
    gl_FragColor = color * shown;
}
