// Placeholder model effect: tweens between the two key frames by BlendWeights.x and lights flat.
float4x4 WorldViewProjection;
float4 BlendWeights;
float4 LightDirectionInModelSpace;
float4 LightAndMaterialColor;
float4 AmbientAndMaterialColor;

float4 TweenVS(float3 pos0 : POSITION0, float3 pos1 : POSITION1, out float4 color : COLOR0) : POSITION
{
	color = AmbientAndMaterialColor + LightAndMaterialColor;
	return mul(float4(lerp(pos0, pos1, BlendWeights.x), 1), WorldViewProjection);
}

technique DirLightTween
{
	pass P0 { VertexShader = compile vs_1_1 TweenVS(); }
}
