// Grayscale: the sprite's brightness in place of its colour; alpha stays.
uniform sampler2D SpriteTexture;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = texture2D(SpriteTexture, vTexCoord0.xy) * vFrontColor;
    gl_FragColor = vec4(vec3(dot(color.rgb, vec3(0.299, 0.587, 0.114))), color.a);
}
