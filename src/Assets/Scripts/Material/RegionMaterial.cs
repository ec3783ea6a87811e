/*
 * Copies a source material's settings from their normal property ids into the in-region property
 * ids of a render material, so the render material holds both sets. Set enables the REGION keyword
 * and copies the base texture, colour and tone values. It then copies each optional group only
 * when the render material has that group's keyword, or, for the sprite values, when it uses the
 * shader named Riverside/Sprite. Each small helper reads one property from the source and writes
 * it under a second id on the target.
 */
using UnityEngine;

public static class RegionMaterial {
	/// <summary>
	/// Argument order is source id, then target id: the noRegion id is read and the inRegion id is
	/// written.
	/// </summary>
	static void Texture (Material renderMaterial, Material material, int id, int regionId) {
		renderMaterial.SetTexture (regionId, material.GetTexture (id));
	}

	static void Int (Material renderMaterial, Material material, int id, int regionId) {
		renderMaterial.SetInt (regionId, material.GetInt (id));
	}

	static void Float (Material renderMaterial, Material material, int id, int regionId) {
		renderMaterial.SetFloat (regionId, material.GetFloat (id));
	}

	static void Vector (Material renderMaterial, Material material, int id, int regionId) {
		renderMaterial.SetVector (regionId, material.GetVector (id));
	}

	static void Color (Material renderMaterial, Material material, int id, int regionId) {
		renderMaterial.SetColor (regionId, material.GetColor (id));
	}

	public static void Set (Material renderMaterial, Material material) {
		// Enabled on every call, whatever the keywords checked below.
		renderMaterial.EnableKeyword ("REGION");

		Texture (renderMaterial, material, ShaderID.noRegion.mainTex, ShaderID.inRegion.mainTex);
		Color (renderMaterial, material, ShaderID.noRegion.tint, ShaderID.inRegion.tint);

		Float (renderMaterial, material, ShaderID.noRegion.scale, ShaderID.inRegion.scale);

		Float (renderMaterial, material, ShaderID.noRegion.diffuse, ShaderID.inRegion.diffuse);

		Float (renderMaterial, material, ShaderID.noRegion.emission, ShaderID.inRegion.emission);
		
		Texture (renderMaterial, material, ShaderID.noRegion.shiftMap, ShaderID.inRegion.shiftMap);
		Float (renderMaterial, material, ShaderID.noRegion.contrast, ShaderID.inRegion.contrast);
		
		Float (renderMaterial, material, ShaderID.noRegion.saturation, ShaderID.inRegion.saturation);
		Float (renderMaterial, material, ShaderID.noRegion.hue, ShaderID.inRegion.hue);

		// Cutout, highlights and shadows check only the render material's keyword, so the source's
		// values are copied even when the source has that keyword off.
		if (renderMaterial.IsKeywordEnabled ("CUTOUT")) {
			Float (renderMaterial, material, ShaderID.noRegion.cutoff, ShaderID.inRegion.cutoff);
		}
		
		// Here the source is checked too. When the source does not scroll, both in-region speeds
		// become 0 rather than the source's stored values.
		if (renderMaterial.IsKeywordEnabled ("SCROLLING")) {
			if (material.IsKeywordEnabled ("SCROLLING")) {
				Float (renderMaterial, material, ShaderID.noRegion.scrollSpeedX, ShaderID.inRegion.scrollSpeedX);
				Float (renderMaterial, material, ShaderID.noRegion.scrollSpeedY, ShaderID.inRegion.scrollSpeedY);
			} else {
				renderMaterial.SetFloat (ShaderID.inRegion.scrollSpeedX, 0);
				renderMaterial.SetFloat (ShaderID.inRegion.scrollSpeedY, 0);
			}
		}

		// Same rule as for scrolling: a source without DISTORTION gives zero scale, offset and
		// speed in the region.
		if (renderMaterial.IsKeywordEnabled ("DISTORTION")) {
			if (material.IsKeywordEnabled ("DISTORTION")) {
				Float (renderMaterial, material, ShaderID.noRegion.distortionScale, ShaderID.inRegion.distortionScale);
				Float (renderMaterial, material, ShaderID.noRegion.distortionOffset, ShaderID.inRegion.distortionOffset);
				Float (renderMaterial, material, ShaderID.noRegion.distortionSpeed, ShaderID.inRegion.distortionSpeed);
			} else {
				renderMaterial.SetFloat (ShaderID.inRegion.distortionScale, 0);
				renderMaterial.SetFloat (ShaderID.inRegion.distortionOffset, 0);
				renderMaterial.SetFloat (ShaderID.inRegion.distortionSpeed, 0);
			}
		}

		if (renderMaterial.IsKeywordEnabled ("HIGHLIGHTS")) {
			Texture (renderMaterial, material, ShaderID.noRegion.highlightMap, ShaderID.inRegion.highlightMap);
			Float (renderMaterial, material, ShaderID.noRegion.highlightBrightness, ShaderID.inRegion.highlightBrightness);
		}

		if (renderMaterial.IsKeywordEnabled ("SHADOWS")) {
			Texture (renderMaterial, material, ShaderID.noRegion.shadowMap, ShaderID.inRegion.shadowMap);
			Float (renderMaterial, material, ShaderID.noRegion.shadowBrightness, ShaderID.inRegion.shadowBrightness);
		}

		// Map splats take the second, third and fourth layers plus the splat map. Noise splats
		// take only the second layer and the noise settings.
		bool mergeMap = renderMaterial.IsKeywordEnabled ("SPLATS_MAP");
		bool mergeNoise = renderMaterial.IsKeywordEnabled ("SPLATS_NOISE");
		if (mergeMap || mergeNoise) {
			Texture (renderMaterial, material, ShaderID.noRegion.secondTex, ShaderID.inRegion.secondTex);
			Color (renderMaterial, material, ShaderID.noRegion.tint2, ShaderID.inRegion.tint2);
			Float (renderMaterial, material, ShaderID.noRegion.scale2, ShaderID.inRegion.scale2);

			// If both keywords are on, the map branch is taken and the noise settings are not
			// copied.
			if (mergeMap) {
				Texture (renderMaterial, material, ShaderID.noRegion.thirdTex, ShaderID.inRegion.thirdTex);
				Color (renderMaterial, material, ShaderID.noRegion.tint3, ShaderID.inRegion.tint3);
				Float (renderMaterial, material, ShaderID.noRegion.scale3, ShaderID.inRegion.scale3);

				Texture (renderMaterial, material, ShaderID.noRegion.fourthTex, ShaderID.inRegion.fourthTex);
				Color (renderMaterial, material, ShaderID.noRegion.tint4, ShaderID.inRegion.tint4);
				Float (renderMaterial, material, ShaderID.noRegion.scale4, ShaderID.inRegion.scale4);

				Texture (renderMaterial, material, ShaderID.noRegion.splatMap, ShaderID.inRegion.splatMap);
				Float (renderMaterial, material, ShaderID.noRegion.mergeBrightness, ShaderID.inRegion.mergeBrightness);
			} else {
				Float (renderMaterial, material, ShaderID.noRegion.noiseScale, ShaderID.inRegion.noiseScale);
				Float (renderMaterial, material, ShaderID.noRegion.noiseSpeed, ShaderID.inRegion.noiseSpeed);
			}
		}

		// Matched by exact shader name, not by keyword, so other shaders skip the sprite grid
		// values.
		if (renderMaterial.shader.name == "Riverside/Sprite") {
			Int (renderMaterial, material, ShaderID.noRegion.x, ShaderID.inRegion.x);
			Int (renderMaterial, material, ShaderID.noRegion.y, ShaderID.inRegion.y);

			// Animated sprites copy the frame range and timing; static ones copy only the single
			// frame index.
			if (renderMaterial.IsKeywordEnabled ("ANIMATED")) {
				Int (renderMaterial, material, ShaderID.noRegion.start, ShaderID.inRegion.start);
				Int (renderMaterial, material, ShaderID.noRegion.end, ShaderID.inRegion.end);
				Float (renderMaterial, material, ShaderID.noRegion.startTime, ShaderID.inRegion.startTime);
				Float (renderMaterial, material, ShaderID.noRegion.loopTime, ShaderID.inRegion.loopTime);
			} else {
				Int (renderMaterial, material, ShaderID.noRegion.index, ShaderID.inRegion.index);
			}
		}
	}
}
