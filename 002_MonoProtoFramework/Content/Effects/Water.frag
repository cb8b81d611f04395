// Water: the sprite times the tint of colourMode (0 as drawn, 1 fae violet, 2 dimmer, 3 marsh green).
uniform sampler2D SpriteTexture;
uniform vec4 colourMode;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = texture2D(SpriteTexture, vTexCoord0.xy) * vFrontColor;
    float mode = floor(colourMode.x + 0.5);
    vec3 tint = vec3(1.0);
    if (mode == 1.0)
        tint = vec3(1.0, 0.75, 1.0);
    else if (mode == 2.0)
        tint = vec3(0.8, 0.8, 0.9);
    else if (mode == 3.0)
        tint = vec3(0.7, 0.85, 0.6);
    gl_FragColor = vec4(color.rgb * tint, color.a);
}
