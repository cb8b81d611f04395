// lighteffect pass 0: the sprite SpriteBatch draws (the scene) times the light in lightMask at the
// same place. Lights are drawn additively onto black, so white keeps the scene and black darkens
// it; alpha stays the scene's, so what the scene leaves transparent shows the background.
uniform sampler2D SpriteTexture;
uniform sampler2D lightMask;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = texture2D(SpriteTexture, vTexCoord0.xy) * vFrontColor;
    vec4 light = texture2D(lightMask, vTexCoord0.xy);
    gl_FragColor = vec4(color.rgb * light.rgb, color.a);
}
