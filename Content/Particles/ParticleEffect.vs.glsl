// Particle vertex shader. Each particle is four vertices that share its birth state (position,
// velocity, random values, birth time) and differ only by corner; everything else is worked out
// here from the particle's age, so the CPU never touches a particle after adding it.
//
// Declarations read by stubs/EffectCompiler/effectbuild.py (register = index in vs_uniforms_vec4;
// a float4x4 takes four registers, holding the columns of the XNA matrix):
//! technique Particles
//! param View float4x4 0
//! param Projection float4x4 4
//! param ViewportScale float2 8
//! param CurrentTime float 9
//! param Duration float 10
//! param DurationRandomness float 11
//! param Gravity float3 12
//! param EndVelocity float 13
//! param MinColor float4 14
//! param MaxColor float4 15
//! param RotateSpeed float2 16
//! param StartSize float2 17
//! param EndSize float2 18
//! attribute vs_v0 Position 0
//! attribute vs_v1 Position 1
//! attribute vs_v2 Normal 0
//! attribute vs_v3 Color 0
//! attribute vs_v4 TextureCoordinate 0

#ifdef GL_ES
precision highp float;
precision mediump int;
#endif

uniform vec4 vs_uniforms_vec4[19];
uniform vec4 posFixup;

#define View0 vs_uniforms_vec4[0]
#define View1 vs_uniforms_vec4[1]
#define View2 vs_uniforms_vec4[2]
#define View3 vs_uniforms_vec4[3]
#define Projection0 vs_uniforms_vec4[4]
#define Projection1 vs_uniforms_vec4[5]
#define Projection2 vs_uniforms_vec4[6]
#define Projection3 vs_uniforms_vec4[7]
#define ViewportScale vs_uniforms_vec4[8].xy
#define CurrentTime vs_uniforms_vec4[9].x
#define Duration vs_uniforms_vec4[10].x
#define DurationRandomness vs_uniforms_vec4[11].x
#define Gravity vs_uniforms_vec4[12].xyz
#define EndVelocity vs_uniforms_vec4[13].x
#define MinColor vs_uniforms_vec4[14]
#define MaxColor vs_uniforms_vec4[15]
#define RotateSpeed vs_uniforms_vec4[16].xy
#define StartSize vs_uniforms_vec4[17].xy
#define EndSize vs_uniforms_vec4[18].xy

// Corner (POSITION0), Position (POSITION1), Velocity (NORMAL0), Random (COLOR0), Time (TEXCOORD0).
attribute vec4 vs_v0;
attribute vec4 vs_v1;
attribute vec4 vs_v2;
attribute vec4 vs_v3;
attribute vec4 vs_v4;

varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	vec2 corner = vs_v0.xy;
	vec3 position = vs_v1.xyz;
	vec3 velocity = vs_v2.xyz;
	vec4 random = vs_v3;
	float birthTime = vs_v4.x;

	// Random.x shortens some lives: the age runs faster, so the particle reaches the end of its
	// duration sooner.
	float age = (CurrentTime - birthTime) * (1.0 + random.x * DurationRandomness);
	float normalizedAge = clamp(age / Duration, 0.0, 1.0);
	float t = normalizedAge * Duration;

	// The speed eases linearly from the start velocity to EndVelocity times it over the life; this
	// is its integral up to t. Gravity adds a constant acceleration.
	position += velocity * (t + (EndVelocity - 1.0) * t * t / (2.0 * Duration));
	position += 0.5 * Gravity * t * t;

	// XNA matrices multiply row vectors: each register holds one column.
	vec4 world = vec4(position, 1.0);
	vec4 viewPosition = vec4(dot(world, View0), dot(world, View1), dot(world, View2), dot(world, View3));
	vec4 clipPosition = vec4(dot(viewPosition, Projection0), dot(viewPosition, Projection1),
	                         dot(viewPosition, Projection2), dot(viewPosition, Projection3));

	// Size grows or shrinks from a random start size to a random end size; a particle past the end
	// of its life collapses to nothing.
	float startSize = mix(StartSize.x, StartSize.y, random.y);
	float endSize = mix(EndSize.x, EndSize.y, random.y);
	float size = mix(startSize, endSize, normalizedAge);
	if (age >= Duration)
	{
		size = 0.0;
	}

	// Spin the corner by a random speed times the age.
	float rotation = mix(RotateSpeed.x, RotateSpeed.y, random.w) * age;
	float c = cos(rotation);
	float s = sin(rotation);
	vec2 rotatedCorner = vec2(corner.x * c - corner.y * s, corner.x * s + corner.y * c);

	clipPosition.xy += rotatedCorner * size * ViewportScale;

	// A random colour between the two limits; alpha fades in quickly and out slowly, peaking near a
	// third of the life.
	vec4 color = mix(MinColor, MaxColor, random.z);
	color.a *= normalizedAge * (1.0 - normalizedAge) * (1.0 - normalizedAge) * 6.7;

	gl_Position = clipPosition;
	vFrontColor = color;
	vTexCoord0 = vec4((corner + 1.0) * 0.5, 0.0, 0.0);

	// MonoGame's fix-up: flip for render targets, half-pixel offset, and depth from [0,w] to [-w,w].
	gl_Position.y = gl_Position.y * posFixup.y;
	gl_Position.xy += posFixup.zw * gl_Position.ww;
	gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
