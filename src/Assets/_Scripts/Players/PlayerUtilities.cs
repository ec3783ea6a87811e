/*
 * Support types and helpers for player movement and ground handling. Speed shapes stick input into
 * move speed. GroundCheck sphere-casts for the nearest accepted hit and wraps it with its Ground
 * options in a GroundCheckResult. ComputeGroundTexture then follows the stored renderer, submesh
 * and UV to the texture under the hit, using Utilities for the material lookups. AttackedColor is
 * a coroutine that flashes an entity's materials and restores their tints.
 */
using System.Collections;
using UnityEngine;

public static class PlayerUtilities
{
    [System.Serializable]
    public sealed class Speed
    {
        public float move = 1f;
        /// <summary>Shapes the move input: 1 is linear, higher values give finer control at small inputs.</summary>
        public float moveExponent = 1f;
        public float turn = 1f;

        public Speed()
        {
        }

        public Speed(float move, float turn) : this(move, 1f, turn)
        {
        }

        public Speed(float move, float moveExponent, float turn)
        {
            this.move = move;
            this.moveExponent = moveExponent;
            this.turn = turn;
        }

        public void SetMove(float move)
        {
            this.move = move;
        }

        public float MoveSpeed(float input)
        {
            // The sign is split off so the exponent shapes magnitude only: move 2, exponent 2 and
            // input −0.5 give 2 · −1 · 0.25 = −0.5.
            return this.move * Mathf.Sign(input) * Mathf.Pow(Mathf.Abs(input), this.moveExponent);
        }

        public float TurnSpeed(float forwardVelocity)
        {
            // The turn speed is the same at every forward velocity.
            return this.turn;
        }
    }

    /// <summary>
    /// Returning true drops the hit from the ground search.
    /// </summary>
    public delegate bool GroundCheckSkipper(RaycastHit hit);

    /// <summary>
    /// What a ground check hit: the ground's transform, body, normal and distance, and, for texture sounds, where on which renderer.
    /// </summary>
    public sealed class GroundData
    {
        public readonly Transform transform;
        public readonly Rigidbody rigidbody;
        public readonly Vector3 normal;
        public readonly float distance;
        public readonly bool wall;
        public readonly StandAction[] standActions;
        public readonly Renderer renderer;
        public readonly Mesh mesh;
        public readonly Vector2 textureCoord;
        public readonly int triangleIndex;

        public GroundData(RaycastHit hit, bool wall, bool hasTextureSounds)
        {
            this.transform = hit.transform;
            this.rigidbody = hit.rigidbody;
            this.normal = hit.normal;
            this.distance = hit.distance;
            this.wall = wall;
            // RaycastHit.transform is the attached rigidbody's transform when there is one, so
            // stand actions come from that object and not necessarily from the collider.
            this.standActions = hit.transform.GetComponents<StandAction>();

            // Without texture sounds these fields keep their defaults; a null renderer then makes
            // ComputeGroundTexture return null.
            if (hasTextureSounds)
            {
                this.renderer = hit.collider.GetComponent<Renderer>();
                var meshFilter = hit.collider.GetComponent<MeshFilter>();
                this.mesh = meshFilter ? meshFilter.sharedMesh : null;
                this.textureCoord = hit.textureCoord;
                this.triangleIndex = hit.triangleIndex;
            }
        }
    }

    public sealed class GroundCheckResult
    {
        public GroundData data;
        public GroundOptions options;
        public Transform[] movementPoints;
    }

    /// <summary>
    /// Casts a sphere of radius from start along direction and returns the nearest ground that the skipper does not skip, or null.
    /// </summary>
    public static GroundCheckResult GroundCheck(float radius, float distance, Vector3 start, Vector3 direction, int layerMask,
        GroundCheckSkipper skipper, bool hasTextureSounds)
    {
        RaycastHit? nearest = null;
        // SphereCastAll returns hits in no set order, so the nearest is searched by hand; triggers
        // are ignored.
        foreach (var hit in Physics.SphereCastAll(start, radius, direction, distance, layerMask, QueryTriggerInteraction.Ignore))
        {
            // Farther hits are rejected before the skipper runs, so it only sees candidates that
            // would become the new nearest.
            if (nearest.HasValue && hit.distance >= nearest.Value.distance)
            {
                continue;
            }
            if (skipper != null && skipper(hit))
            {
                continue;
            }
            nearest = hit;
        }

        if (!nearest.HasValue)
        {
            return null;
        }

        var groundHit = nearest.Value;
        // The Ground component is looked for first on the hit collider, then on the hit transform.
        var ground = groundHit.collider.GetComponent<Ground>();
        if (!ground)
        {
            ground = groundHit.transform.GetComponent<Ground>();
        }

        // GroundCheck always records a non-wall hit; without a Ground component the default ground
        // options apply and there are no movement points.
        return new GroundCheckResult
        {
            data = new GroundData(groundHit, false, hasTextureSounds),
            options = ground ? ground.GetOptions(groundHit.point) : PlayerInfo.settings.defaultGround,
            movementPoints = ground ? ground.movementPoints : null
        };
    }

    /// <summary>
    /// The texture of the ground under the hit point, if the ground data holds where it hit a renderer.
    /// </summary>
    public static Texture ComputeGroundTexture(GroundData groundData)
    {
        if (groundData == null || !groundData.renderer)
        {
            return null;
        }

        var materials = groundData.renderer.sharedMaterials;
        if (materials.Length == 0)
        {
            return null;
        }

        var materialIndex = 0;
        // A single-submesh mesh always uses the first material, whatever triangle was hit.
        if (groundData.mesh && groundData.mesh.subMeshCount > 1)
        {
            materialIndex = GetSubmeshIndex(groundData.triangleIndex, groundData.mesh);
            // A submesh without a matching material slot gives no texture.
            if (materialIndex < 0 || materialIndex >= materials.Length)
            {
                return null;
            }
        }

        var material = materials[materialIndex];
        if (!material)
        {
            return null;
        }
        // The splat map decides which of the material's four textures lies at the hit UV.
        return Utilities.GetTexture(material, Utilities.GetTextureIndex(material, groundData.textureCoord), false);
    }

    /// <summary>
    /// The submesh that holds the triangle (indexed over all triangles of the mesh, submesh after submesh), or -1.
    /// </summary>
    public static int GetSubmeshIndex(int triangleIndex, Mesh mesh)
    {
        if (triangleIndex < 0)
        {
            return -1;
        }

        var firstTriangle = 0;
        for (var submesh = 0; submesh < mesh.subMeshCount; submesh++)
        {
            // The sum holds each submesh's end: with submeshes of 10 and 5 triangles, triangle 12
            // passes 10 and falls under 15, giving submesh 1.
            firstTriangle += mesh.GetTriangles(submesh).Length / 3;
            if (triangleIndex < firstTriangle)
            {
                return submesh;
            }
        }
        // Triangles past the last submesh's end are reported as −1.
        return -1;
    }

    /// <summary>
    /// Lets the entity's renderers flash in the attacked color a few times.
    /// </summary>
    public static IEnumerator AttackedColor(Entity entity)
    {
        var renderers = entity.GetComponentsInChildren<Renderer>();
        var materials = new Material[renderers.Length];
        var tints = new Color[renderers.Length];
        for (var index = 0; index < renderers.Length; index++)
        {
            // Renderer.material gives each renderer its own material instance, so the flash tints
            // only this entity; the original tints are saved for restoring.
            materials[index] = renderers[index].material;
            tints[index] = materials[index].GetColor(ShaderID.noRegion.tint);
        }

        var waiter = new WaitForSeconds(0.08f);
        // Three blinks of 0.08 seconds on and 0.08 seconds off, about half a second in all.
        for (var blink = 0; blink < 3; blink++)
        {
            SetTints(materials, tints, true);
            yield return waiter;
            SetTints(materials, tints, false);
            // The check comes after the tints are restored, so an entity destroyed during a red
            // phase is not left red.
            if (!entity)
            {
                yield break;
            }
            yield return waiter;
        }
    }

    /// <summary>
    /// Multiplied into each saved tint, this keeps red and cuts green and blue to a quarter.
    /// </summary>
    private static readonly Color attackedColor = new Color(1f, 0.25f, 0.25f, 1f);

    private static void SetTints(Material[] materials, Color[] tints, bool attacked)
    {
        for (var index = 0; index < materials.Length; index++)
        {
            // Materials destroyed during the flash are skipped.
            if (materials[index])
            {
                materials[index].SetColor(ShaderID.noRegion.tint, attacked ? tints[index] * attackedColor : tints[index]);
            }
        }
    }
}
