// Rainbow: the fog's white taken from RainbowTexture at the same screen place, scrolled with the
// camera and drifting sideways with Time. ScrollOffset.y is the camera's y negated.
uniform sampler2D SpriteTexture;
uniform sampler2D RainbowTexture;
uniform vec4 Resolution;
uniform vec4 Time;
uniform vec4 ScrollOffset;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = texture2D(SpriteTexture, vTexCoord0.xy) * vFrontColor;
    vec2 screen = gl_FragCoord.xy / Resolution.xy;
    vec4 rainbow = texture2D(RainbowTexture, fract(screen + vec2(ScrollOffset.x + Time.x, -ScrollOffset.y)));
    gl_FragColor = vec4(color.rgb * rainbow.rgb, color.a);
}
