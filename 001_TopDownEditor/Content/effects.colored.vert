// effects, technique Colored: world, view and projection place the vertex; the light factor is
// how much the normal faces against xLightDirection (1 with lighting off).
uniform vec4 xWorld[4];
uniform vec4 xView[4];
uniform vec4 xProjection[4];
uniform vec4 xLightDirection;
uniform vec4 xEnableLighting;
uniform vec4 posFixup;
attribute vec4 POSITION0;
attribute vec4 COLOR0;
attribute vec4 NORMAL0;
varying vec4 vFrontColor;
varying float vLightingFactor;

void main()
{
    // A matrix arrives as its four columns, so with XNA's row vectors v * M is v * mat4(columns).
    mat4 world = mat4(xWorld[0], xWorld[1], xWorld[2], xWorld[3]);
    mat4 view = mat4(xView[0], xView[1], xView[2], xView[3]);
    mat4 projection = mat4(xProjection[0], xProjection[1], xProjection[2], xProjection[3]);
    gl_Position = POSITION0 * world * view * projection;
    vFrontColor = COLOR0;

    vLightingFactor = 1.0;
    vec3 normal = (vec4(NORMAL0.xyz, 0.0) * world).xyz;
    if (xEnableLighting.x != 0.0 && dot(normal, normal) > 0.0)
        vLightingFactor = clamp(dot(normalize(normal), -xLightDirection.xyz), 0.0, 1.0);

    // MonoGame's GL fix-up, as mgfxc ends every vertex shader: flip for render targets, and map
    // XNA's 0..1 depth to GL's -1..1.
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
