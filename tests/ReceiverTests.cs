/*
 * Checks that the receiving side turns byte buffers built with ByteUtils or ParticleDescription
 * into state on scene objects. Most tests start with Scene.reset, which empties the ReceiverUtils
 * dictionaries. They then register objects in those dictionaries under integer ids and pass an
 * encoded value, an id and an UpdateParam to ParamsUpdater or ParticulSystemReceiverUtils.
 * Material properties are addressed by their line position in the shader-params file written under
 * Application.persistentDataPath.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using ZENNETO.Core;
using ZENNETO.Params;
using ZENNETO.Utils;

public class ReceiverTests
{
    /// <summary>
    /// Creates a fresh GameObject, adds a T to it and stores that component under id, replacing any
    /// earlier entry for that id, so the updaters below can find it by number.
    /// </summary>
    private static T add<T>(System.Collections.Generic.Dictionary<int, T> objects, int id) where T : Component, new()
    {
        return objects[id] = new GameObject().AddComponent<T>();
    }

    [Fact]
    public void paramsUpdaterSetsEachKindOfObject()
    {
        Scene.reset();
        // The properties are addressed by position: _Color is 0, _MainTex is 1 and _EMISSION is 2.
        // These match the last argument of the updateMaterial calls, and
        // PropertiesUtils.propertiesList is cleared right after writing.
        File.WriteAllText(Application.persistentDataPath + "/" + PathUtils.FILE_SHADER_PARAMS, "_Color/0\n_MainTex/4\n_EMISSION/5\n");
        PropertiesUtils.propertiesList = null;
        // Object 1 is the one updated. Object 2 exists only to become its parent at the
        // ID_PARENT_GO step.
        GameObject go = ReceiverUtils.gameobjects[1] = new GameObject();
        ReceiverUtils.gameobjects[2] = new GameObject();
        Material material = ReceiverUtils.materials[3] = new Material();
        Texture texture = ReceiverUtils.textures[4] = new Texture();
        Light light = add(ReceiverUtils.lights, 5);
        TextMesh textMesh = add(ReceiverUtils.textMeshes, 6);
        Text text = add(ReceiverUtils.texts, 7);
        Image image = add(ReceiverUtils.images, 8);
        CanvasGroup canvasGroup = add(ReceiverUtils.canvasGroups, 9);
        VideoPlayer videoPlayer = add(ReceiverUtils.videoPlayers, 10);
        ParticleSystem particleSystem = add(ReceiverUtils.particuleSystems, 11);
        // The camera sits in no ReceiverUtils dictionary, and updateCamera is called with id 0.
        // The assertion on its clearFlags is what shows it was reached.
        Camera camera = new GameObject().AddComponent<Camera>();
        camera.gameObject.AddComponent<ClientCameraVR>();

        ParamsUpdater.updateGameObject(ByteUtils.boolean(false), 1, UpdateParam.ACTIVE_GO);
        ParamsUpdater.updateGameObject(ByteUtils.encode(2, new Vector3(1, 2, 3), Quaternion.identity, new Vector3(2, 2, 2)), 1, UpdateParam.ID_PARENT_GO);
        ParamsUpdater.updateMaterial(ByteUtils.color(Color.red), 3, UpdateParam.MATERIAL_COLOR_ATTR, 0);
        ParamsUpdater.updateMaterial(ByteUtils.integer(4), 3, UpdateParam.MATERIAL_TEXTURE_ID_ATTR, 1);
        // Property 2 is _EMISSION. A boolean on it is checked as an enabled keyword, not as a
        // stored value.
        ParamsUpdater.updateMaterial(ByteUtils.boolean(true), 3, UpdateParam.MATERIAL_BOOLEAN_ATTR, 2);
        ParamsUpdater.updateMaterial(ByteUtils.vector2(new Vector2(2, 3)), 3, UpdateParam.MATERIAL_TEXTURE_SCALE, 1);
        ParamsUpdater.updateLight(ByteUtils.color(Color.red), 5, UpdateParam.LIGHT_COLOR);
        // The shadow mode travels as a float made from the enum value and must come back as
        // LightShadows.Soft.
        ParamsUpdater.updateLight(ByteUtils.floatNumber((float)LightShadows.Soft), 5, UpdateParam.LIGHT_TYPE_SHADOW);
        ParamsUpdater.updateTextMesh(ByteUtils.encodeString("Salut"), 6, UpdateParam.TM_TEXT);
        ParamsUpdater.updateTextMesh(ByteUtils.floatNumber(8), 6, UpdateParam.TM_TABSIZE);
        ParamsUpdater.updateUIText(ByteUtils.floatNumber(1.5f), 7, UpdateParam.UITEXT_LINESPACING);
        // The value 3 is a material id, not a number to store: the image must end up holding the
        // material registered under 3.
        ParamsUpdater.updateUIImage(ByteUtils.integer(3), 8, UpdateParam.UIIMAGE_ID_MATERIAL);
        ParamsUpdater.updateCanvasGroup(ByteUtils.floatNumber(0.25f), 9, UpdateParam.CANVASGROUP_ALPHA);
        ParamsUpdater.updateVideoPlayer(ByteUtils.boolean(true), 10, UpdateParam.VIDEOPLAYER_START);
        ParamsUpdater.updateParticleSystem(ByteUtils.boolean(true), 11, UpdateParam.PS_START);
        ParamsUpdater.updateCamera(ByteUtils.integer((int)CameraClearFlags.SolidColor), 0, UpdateParam.CLEAR_FLAGS);

        Assert.False(go.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), go.transform.localPosition);
        Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
        Assert.Same(ReceiverUtils.gameobjects[2].transform, go.transform.parent);
        Assert.Equal(Color.red, material.GetColor("_Color"));
        Assert.Same(texture, material.GetTexture("_MainTex"));
        Assert.True(material.IsKeywordEnabled("_EMISSION"));
        Assert.Equal(new Vector2(2, 3), material.GetTextureScale("_MainTex"));
        Assert.Equal(Color.red, light.color);
        Assert.Equal(LightShadows.Soft, light.shadows);
        Assert.Equal(10, light.range);
        Assert.Equal("Salut", textMesh.text);
        Assert.Equal(8, textMesh.tabSize);
        Assert.Equal(1.5f, text.lineSpacing);
        Assert.Same(material, image.material);
        Assert.Equal(0.25f, canvasGroup.alpha);
        Assert.True(videoPlayer.isPlaying);
        Assert.True(particleSystem.isPlaying);
        Assert.Equal(CameraClearFlags.SolidColor, camera.clearFlags);
    }

    [Fact]
    public void positionsMoveOverTheInterpolationTime()
    {
        Scene.reset();
        new GameObject().AddComponent<InterpolatorManager>();
        GameObject go = ReceiverUtils.gameobjects[1] = new GameObject();
        // Worked example: one 0.05 s frame is half of 100, so z is expected at 5 of the target 10.
        // After three frames, 0.15 s in all, z must sit exactly on 10, not past it.
        InterpolatorManager.interpolationTime = 100;

        ParamsUpdater.updateGameObject(ByteUtils.vector3(new Vector3(0, 0, 10)), 1, UpdateParam.LOCAL_POSITION);
        Engine.Frame(0.05f);
        // Three decimal places absorb float error from the frame time.
        Assert.Equal(5, go.transform.localPosition.z, 3);
        Engine.Frame(0.05f);
        Engine.Frame(0.05f);
        Assert.Equal(10, go.transform.localPosition.z);
    }

    [Fact]
    public void aParticleSystemDescriptionIsDecoded()
    {
        Scene.reset();
        Material material = ReceiverUtils.materials[2] = new Material();
        ParticleSystem particleSystem = new GameObject().AddComponent<ParticleSystem>();
        ParticleSystemRenderer renderer = particleSystem.gameObject.AddComponent<ParticleSystemRenderer>();
        // The description refers to material id 2, the one registered just above, for the
        // renderer's single material.
        byte[] description = ParticleDescription.build(2);
        int index = 0;

        ParticulSystemReceiverUtils.receiveParticleSystem(description, ref index, particleSystem);

        // An index equal to the length means the decoder consumed every byte, so its read order
        // matches the writer's order field for field.
        Assert.Equal(description.Length, index);
        Assert.True(particleSystem.isPlaying);
        Assert.Equal(5f, particleSystem.main.duration);
        Assert.Equal(100, particleSystem.main.maxParticles);
        Assert.Equal(Color.red, particleSystem.main.startColor.color);
        Assert.Equal(3f, particleSystem.main.startSpeed.constant);
        // The burst was written with min 5 and max 8 as shorts.
        Assert.Equal(8, particleSystem.emission.bursts[0].maxCount);
        Assert.Equal(ParticleSystemShapeType.Cone, particleSystem.shape.shapeType);
        Assert.Equal(25f, particleSystem.shape.angle);
        Assert.Equal(ParticleSystemNoiseQuality.High, particleSystem.noise.quality);
        Assert.Same(material, renderer.sharedMaterials[0]);
        Assert.Equal("Default", renderer.sortingLayerName);

        // Une forme sur un SkinnedMeshRenderer reçoit son mesh sur ce renderer
        Mesh mesh = ReceiverUtils.meshes[6] = new Mesh();
        // A SkinnedMeshRenderer is set on the shape first. Mesh id 6 in the bytes below must land
        // on that renderer's sharedMesh.
        particleSystem.shape.skinnedMeshRenderer = new GameObject().AddComponent<SkinnedMeshRenderer>();
        byte[] shape = ParticleDescription.encode(true, (int)ParticleSystemShapeType.SkinnedMeshRenderer, 0, false, 0f, 6,
            new Vector3(), new Vector3(), new Vector3(1, 1, 1), false, 0f, 0f, 0f);
        index = 0;
        // The index is reset because receiveShape reads a standalone shape section, not the full
        // description.
        ParticulSystemReceiverUtils.receiveShape(shape, ref index, particleSystem.shape);
        Assert.Same(mesh, particleSystem.shape.skinnedMeshRenderer.sharedMesh);

        index = 0;
        // Two ints give fewer bytes than decodeGradient reads, so it must throw instead of
        // returning a partial gradient.
        Assert.Throws<System.IndexOutOfRangeException>(() => ParticulSystemReceiverUtils.decodeGradient(ByteUtils.encode(0, 1000), ref index));
    }

    [Fact]
    public void propertiesAreReadFromTheShaderParamsFile()
    {
        // No Scene.reset here: only the file and the cached list matter. The second line carries
        // an extra segment but still counts as property 1.
        File.WriteAllText(Application.persistentDataPath + "/" + PathUtils.FILE_SHADER_PARAMS, "_Color/0\n_Glossiness/2/u\n_MainTex/4\n");
        PropertiesUtils.propertiesList = null;
        Material material = new Material();
        material.SetColor("_Color", Color.red);

        Assert.Equal("_MainTex", PropertiesUtils.getName(2));
        Assert.True(PropertiesUtils.isColor(0));
        Assert.True(PropertiesUtils.isFloat(1));
        Assert.True(PropertiesUtils.isTexture(2));
        // The material only had _Color set, yet the expected result is properties 0 and 1, and
        // _MainTex at 2 is excluded.
        Assert.Equal(new[] { 0, 1 }, PropertiesUtils.getPropertiesOfMaterial(material));
    }
}
