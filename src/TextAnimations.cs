/*
 * Per-frame effects on a substring of a TextMeshPro text. Each effect is a serializable subclass
 * of TextAnimationBase whose AnimationUpdate edits the text's mesh data directly. The affected
 * characters start at the first IndexOf match of animatedText and run for its length, so only the
 * first occurrence is animated. The colour effect rewrites vertex colours, while shake and wave
 * rebuild the mesh, offset each visible character's four vertices and push the vertices back to
 * every sub-mesh.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

[Serializable]
public class TextAnimationBase
{
    /// <summary>
    /// Read and written only through Enabled; no method here reads it.
    /// </summary>
    [SerializeField] private bool enabled;
    public bool Enabled {get => enabled; set => enabled = value;}

    public virtual void Enter(TMP_Text text, string animatedText)
    {
        
    }
    
    public virtual void AnimationUpdate(TMP_Text text, string animatedText)
    {
        
    }
    
    public virtual void Exit()
    {
        
    }
}

[Serializable]
public class TextColorAnimation : TextAnimationBase
{
    [SerializeField] private Color color;
    
    public override void AnimationUpdate(TMP_Text text, string animatedText)
    {
        base.AnimationUpdate(text, animatedText);
        
        // There is no ForceMeshUpdate here, so the colours go onto the mesh from the last layout
        // pass.
        TMP_TextInfo textInfo = text.textInfo;
        
        for (int i = text.text.IndexOf(animatedText); i < text.text.IndexOf(animatedText) + animatedText.Length; i++)
        {
            if (i < textInfo.characterInfo.Length)
            {
                TMP_CharacterInfo charInfo = textInfo.characterInfo[i];
                charInfo.color = color;
                
                // Each character is a quad of four vertices starting at vertexIndex, in the
                // sub-mesh chosen by materialReferenceIndex, which is why four colours are
                // written.
                int meshIndex = charInfo.materialReferenceIndex;
                int vertexIndex = charInfo.vertexIndex;
                
                // Get the colors of the mesh container.
                Color32[] vertexColors = textInfo.meshInfo[meshIndex].colors32;
                if(vertexColors != null)
                {
                    vertexColors[vertexIndex + 0] = color;
                    vertexColors[vertexIndex + 1] = color;
                    vertexColors[vertexIndex + 2] = color;
                    vertexColors[vertexIndex + 3] = color;    
                }    
            }
        }
        
        // Only the colour stream is uploaded, and positions are left as they are.
        text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }
}

[Serializable]
public class TextShakeAnimation : TextAnimationBase
{
    [SerializeField] private float shakeAmount;
    
    public override void AnimationUpdate(TMP_Text text, string animatedText)
    {
        base.AnimationUpdate(text, animatedText);
        
        // Regenerating the mesh first resets the vertices to their laid-out positions, so each
        // frame's random offset replaces the last one instead of adding to it.
        text.ForceMeshUpdate();
        
        TMP_TextInfo textInfo = text.textInfo;
        
        for (int i = text.text.IndexOf(animatedText); i < text.text.IndexOf(animatedText) + animatedText.Length; i++)
        {
            TMP_CharacterInfo charInfo = textInfo.characterInfo[i];
            
            // Characters that are not visible, such as spaces, have no quad and are skipped.
            if (!charInfo.isVisible)
            {
                continue;
            }
            
            Vector3[] vertices = textInfo.meshInfo[charInfo.materialReferenceIndex].vertices;
            
            // Iterate over each vertex of the character and modify their positions slightly
            for (int vertexIndex = 0; vertexIndex < 4; vertexIndex++)
            {
                Vector3 orig = vertices[charInfo.vertexIndex + vertexIndex];

                // Each corner moves on its own by up to shakeAmount in any direction, z included,
                // so the glyph both jitters and distorts.
                vertices[charInfo.vertexIndex + vertexIndex] = orig + (Random.insideUnitSphere * shakeAmount);
            }
        }

        // Update the renderer with the updated vertices
        for (int i = 0; i < textInfo.meshInfo.Length; i++)
        {
            TMP_MeshInfo meshInfo = textInfo.meshInfo[i];
            meshInfo.mesh.vertices = meshInfo.vertices;
            text.UpdateGeometry(meshInfo.mesh, i);
        }
    }
}

[Serializable]
public class TextWaveAnimation : TextAnimationBase
{
    [SerializeField] private float speed;
    [SerializeField] private float amplitude;
    [SerializeField] private float frequency;
    
    public override void AnimationUpdate(TMP_Text text, string animatedText)
    {
        base.AnimationUpdate(text, animatedText);
        
        TMP_TextInfo textInfo = text.textInfo;

        // Rebuilding the mesh each frame keeps the sine offset from piling up.
        text.ForceMeshUpdate();

        for (int i = text.text.IndexOf(animatedText); i < text.text.IndexOf(animatedText) + animatedText.Length; i++)
        {
            TMP_CharacterInfo charInfo = textInfo.characterInfo[i];

            if (!charInfo.isVisible)
            {
                continue;
            }

            Vector3[] vertices = textInfo.meshInfo[charInfo.materialReferenceIndex].vertices;

            // Iterate over each vertex of the character and modify their positions slightly
            for (int vertexIndex = 0; vertexIndex < 4; vertexIndex++)
            {
                Vector3 orig = vertices[charInfo.vertexIndex + vertexIndex];

                // Only y changes, by amplitude times sin(Time.time * speed + x * frequency), and
                // the phase follows each vertex's x. For example, speed 2, frequency 0 and
                // amplitude 5 at time π/4 lift every vertex by 5.
                vertices[charInfo.vertexIndex + vertexIndex] = orig + new Vector3(0, Mathf.Sin(Time.time * speed + orig.x * frequency) * amplitude, 0);
            }
        }

        // Update the renderer with the updated vertices
        for (int i = 0; i < textInfo.meshInfo.Length; i++)
        {
            TMP_MeshInfo meshInfo = textInfo.meshInfo[i];
            meshInfo.mesh.vertices = meshInfo.vertices;
            text.UpdateGeometry(meshInfo.mesh, i);
        }
    }
}
