/*
 * Mirrors the sprite each LateUpdate to match the parent Character's last faced direction, looking
 * the Character up lazily and retrying every frame until one is found.
 */
using UnityEngine;
using PlatformerPro;

public class UnitySpriteDirectionFacer : MonoBehaviour
{
    private Character m_character;

    void LateUpdate()
    {
        if (m_character == null)
        {
            m_character = GetComponentInParent<Character>();
            if (m_character == null)
            {
                return;
            }
        }

        Vector3 scale = transform.localScale;
        // Abs keeps the magnitude; a direction of 0 counts as facing right.
        scale.x = Mathf.Abs(scale.x) * (m_character.LastFacedDirection < 0 ? -1f : 1f);
        transform.localScale = scale;
    }
}
