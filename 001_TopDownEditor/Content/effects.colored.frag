// effects, technique Colored: the vertex colour scaled by the light factor plus xAmbient.
uniform vec4 xAmbient;
varying vec4 vFrontColor;
varying float vLightingFactor;

void main()
{
    gl_FragColor = vec4(vFrontColor.rgb * clamp(vLightingFactor + xAmbient.x, 0.0, 1.0), vFrontColor.a);
}
