// Darkness over the main menu with a torch light around the cursor: _LightColor inside a soft circle of
// _Radius canvas units around _Center, fading over _Softness of the radius to _DarkColor outside.
Shader "UI/TorchDarkness"
{
    Properties
    {
        [PerRendererData] _MainTex ("Sprite Texture", 2D) = "white" {}
        _LightColor ("Light Color", Color) = (1, 0.85, 0.6, 1)
        _DarkColor ("Dark Color", Color) = (0.04, 0.04, 0.06, 1)
        _Center ("Center (canvas units)", Vector) = (0, 0, 0, 0)
        _Radius ("Radius (canvas units)", Float) = 300
        _Softness ("Softness", Range(0.05, 1)) = 0.6
    }

    SubShader
    {
        Tags { "Queue" = "Transparent" "RenderType" = "Transparent" "IgnoreProjector" = "True" "CanUseSpriteAtlas" = "True" }
        Cull Off
        ZWrite Off
        ZTest [unity_GUIZTestMode]
        Blend SrcAlpha OneMinusSrcAlpha

        Pass
        {
            CGPROGRAM
            #pragma vertex vert
            #pragma fragment frag
            #include "UnityCG.cginc"

            struct appdata
            {
                float4 vertex : POSITION;
                float4 color : COLOR;
            };

            struct v2f
            {
                float4 vertex : SV_POSITION;
                float4 color : COLOR;
                float2 canvasPos : TEXCOORD0;
            };

            fixed4 _LightColor;
            fixed4 _DarkColor;
            float4 _Center;
            float _Radius;
            float _Softness;

            v2f vert(appdata v)
            {
                v2f o;
                o.vertex = UnityObjectToClipPos(v.vertex);
                o.color = v.color;
                // The image fills the canvas, so its vertices are in the canvas units of _Center.
                o.canvasPos = v.vertex.xy;
                return o;
            }

            fixed4 frag(v2f i) : SV_Target
            {
                float dist = distance(i.canvasPos, _Center.xy);
                float inner = _Radius * (1 - _Softness);
                float light = 1 - smoothstep(inner, _Radius, dist);
                return lerp(_DarkColor, _LightColor, light) * i.color;
            }
            ENDCG
        }
    }
}
