// Particle pixel shader: the particle texture tinted by the colour the vertex shader worked out.
//
// Declarations read by stubs/EffectCompiler/effectbuild.py:
//! texture Texture ps_s0 clamp

#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ps_s0;

varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
