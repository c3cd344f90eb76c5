// Placeholder terrain effect (the game draws no terrain): plain lit vertices.
float4x4 ViewProjection;
float4 LightDirection;
float4 LightColor;
float4 AmbientColor;
texture Texture1;

float4 TerrainVS(float3 pos : POSITION, out float4 color : COLOR0) : POSITION
{
	color = AmbientColor + LightColor;
	return mul(float4(pos, 1), ViewProjection);
}

technique DirectionalLight
{
	pass P0 { VertexShader = compile vs_1_1 TerrainVS(); }
}
