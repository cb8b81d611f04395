// WaveTail: each screen row of the tail shifted sideways by a wave moving with time. The tint only
// says whether it flashes: white turns the tail white, transparent leaves its colours.
uniform sampler2D SpriteTexture;
uniform vec4 time;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec2 uv = vTexCoord0.xy;
    uv.x += sin(gl_FragCoord.y / 16.0 + time.x) * 0.002;
    vec4 color = texture2D(SpriteTexture, uv);
    gl_FragColor = vec4(mix(color.rgb, vec3(color.a), vFrontColor.a), color.a);
}
