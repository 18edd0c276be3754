/*
 * Rebuilds a Unity ParticleSystem's settings from a flat byte buffer, reading values one after
 * another through a single index passed by reference. The entry method visits each module in a
 * fixed order, main module first and renderer last. Each module reader writes what it reads
 * straight onto Unity's module handle. Many reads depend on a flag or mode value read just before
 * them, so the buffer must have been written in exactly the same order and with the same
 * branching. Curves, gradients and element counts go through shared decode helpers. References to
 * lights, sub-emitter systems, sprites, meshes and materials arrive as integer ids that are looked
 * up in ReceiverUtils tables.
 */
using UnityEngine;
using ZENNETO.Utils;
using UnityEngine.Rendering;


/// <summary>
/// Stateless static helpers. The only state the methods share is the buffer and the running read
/// index that each caller passes by reference.
/// </summary>
public class ParticulSystemReceiverUtils
{
    /// <summary>
    /// Applies a full snapshot to ps, starting at currentindex and leaving currentindex just past
    /// the last byte read. The module order here is part of the wire format: reordering, adding or
    /// removing a call shifts every later field. The main module goes first because it stops and
    /// clears the system and then sets its play state before the other settings are applied.
    /// Unity's module properties are handles onto the live system, so setting fields on these
    /// struct parameters changes ps itself.
    /// </summary>
    public static void receiveParticleSystem(byte[] b, ref int currentindex, ParticleSystem ps)
    {
        receiveMainModule(b, ref currentindex, ps, ps.main);
        receiveEmission(b, ref currentindex, ps.emission);
        receiveShape(b, ref currentindex, ps.shape);
        receiveVelocity(b, ref currentindex, ps.velocityOverLifetime);
        receiveLimitVelocity(b, ref currentindex, ps.limitVelocityOverLifetime);
        receiveInheritVelocity(b, ref currentindex,ps.inheritVelocity);
        receiveForceOverLifeTime(b, ref currentindex, ps.forceOverLifetime);
        receiveColorOverLifeTime(b, ref currentindex, ps.colorOverLifetime);
        receiveColorBySpeed(b, ref currentindex, ps.colorBySpeed);
        receiveSizeOverLifeTime(b, ref currentindex, ps.sizeOverLifetime);
        receiveSizeBySpeed(b, ref currentindex, ps.sizeBySpeed);
        receiveRotationOverLifeTime(b, ref currentindex, ps.rotationOverLifetime);
        receiveRotationBySpeed(b, ref currentindex, ps.rotationBySpeed);
        receiveExternalForces(b, ref currentindex, ps.externalForces);
        receiveNoise(b, ref currentindex,ps.noise);
        receiveSubEmitters(b, ref currentindex, ps.subEmitters);
        receiveTextureSheetAnimation(b, ref currentindex, ps.textureSheetAnimation);
        receiveTrails(b, ref currentindex, ps.trails);
        receiveLights(b, ref currentindex, ps.lights);
        // The renderer is a separate component on the same GameObject, so it is fetched here
        // instead of being read from a ParticleSystem property.
        receiveRenderer(b, ref currentindex,ps.gameObject.GetComponent<ParticleSystemRenderer>());
    
    }
    private static void receiveLights(byte[] b, ref int currentindex, ParticleSystem.LightsModule lights)
    {
        lights.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        // An id of -1 leaves the module's current light untouched. Any other value indexes
        // ReceiverUtils.lights directly, with no bounds check in this method.
        int idLight =  ByteUtils.byteToInteger(b, ref currentindex);
        if(idLight!=-1)
            lights.light = ReceiverUtils.lights[idLight];
        lights.ratio = ByteUtils.byteToFloat(b, ref currentindex);
        lights.useRandomDistribution = ByteUtils.byteToBoolean(b, ref currentindex);
        lights.useParticleColor = ByteUtils.byteToBoolean(b, ref currentindex);
        lights.sizeAffectsRange = ByteUtils.byteToBoolean(b, ref currentindex);
        lights.alphaAffectsIntensity= ByteUtils.byteToBoolean(b, ref currentindex);
        lights.range = decodeMinMaxCurve(b, ref currentindex);
        lights.rangeMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        lights.intensity = decodeMinMaxCurve(b, ref currentindex);
        lights.intensityMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        // maxLights is the last field of this module; the next bytes belong to the renderer, which
        // is read after this.
        lights.maxLights = ByteUtils.byteToInteger(b, ref currentindex);
    }
    private static void receiveTrails(byte[] b, ref int currentindex, ParticleSystem.TrailModule trails)
    {
        trails.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        // Both trail gradients come before the two curves. Each gradient's byte length varies with
        // its mode, so nothing after this can be read at a fixed offset.
        trails.colorOverLifetime = decodeMinMaxGradient(b, ref currentindex);
        trails.colorOverTrail = decodeMinMaxGradient(b, ref currentindex);
        trails.lifetime = decodeMinMaxCurve(b, ref currentindex);
        trails.widthOverTrail = decodeMinMaxCurve(b, ref currentindex);
        trails.ratio = ByteUtils.byteToFloat(b, ref currentindex);
        trails.minVertexDistance = ByteUtils.byteToFloat(b, ref currentindex);
        trails.widthOverTrailMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        // Enum fields throughout the file are sent as plain integers and cast without range
        // checks. An unknown value still becomes an enum value and is passed on to Unity.
        trails.textureMode = (ParticleSystemTrailTextureMode)ByteUtils.byteToInteger(b, ref currentindex);
        trails.worldSpace = ByteUtils.byteToBoolean(b, ref currentindex);
        trails.dieWithParticles = ByteUtils.byteToBoolean(b, ref currentindex);
        trails.sizeAffectsWidth = ByteUtils.byteToBoolean(b, ref currentindex);
        trails.sizeAffectsLifetime = ByteUtils.byteToBoolean(b, ref currentindex);
        trails.generateLightingData = ByteUtils.byteToBoolean(b, ref currentindex);
        trails.inheritParticleColor = ByteUtils.byteToBoolean(b, ref currentindex);
    }
    public static void receiveSubEmitters(byte[] b, ref int currentindex, ParticleSystem.SubEmittersModule subEmitters)
    {
        subEmitters.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        
        // This count is not checked against the remaining buffer length. A negative count simply
        // runs the loop zero times.
        int count = ByteUtils.byteToInteger(b, ref currentindex);
        for(int i = 0; i < count; i++)
        {
            ParticleSystemSubEmitterType ty = (ParticleSystemSubEmitterType)ByteUtils.byteToInteger(b, ref currentindex);
            int id = ByteUtils.byteToInteger(b, ref currentindex);
            // All three integers of an entry are read before the id is tested. An entry whose id
            // is -1 still uses up its bytes, which keeps the index aligned with later entries.
            // Entries are added to whatever sub-emitters the module already holds.
            ParticleSystemSubEmitterProperties prop = (ParticleSystemSubEmitterProperties)ByteUtils.byteToInteger(b, ref currentindex);
            if (id != -1)
                subEmitters.AddSubEmitter(ReceiverUtils.particuleSystems[id], ty, prop);
        }
    }
    public static void receiveNoise(byte[] b, ref int currentindex, ParticleSystem.NoiseModule noise)
    {
        noise.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        noise.separateAxes = ByteUtils.byteToBoolean(b , ref currentindex);
        // The flag was just read from the stream, so it decides which strength fields follow. With
        // separate axes, three curve-and-multiplier pairs (X, Y, Z) are read. Otherwise only one
        // pair is read.
        if (noise.separateAxes)
        {
            noise.strengthX = decodeMinMaxCurve(b, ref currentindex);
            noise.strengthXMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            noise.strengthY = decodeMinMaxCurve(b, ref currentindex);
            noise.strengthYMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            noise.strengthZ = decodeMinMaxCurve(b, ref currentindex);
            noise.strengthZMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        }
        else
        {
            noise.strength = decodeMinMaxCurve(b,ref currentindex);
            noise.strengthMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        }
        noise.frequency = ByteUtils.byteToFloat(b,ref currentindex);
        noise.scrollSpeed = decodeMinMaxCurve(b,ref currentindex);
        noise.damping = ByteUtils.byteToBoolean(b, ref currentindex);
        noise.octaveCount = ByteUtils.byteToInteger(b,ref currentindex);
        noise.octaveScale = ByteUtils.byteToFloat(b,ref currentindex);
        noise.octaveMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        noise.quality = (ParticleSystemNoiseQuality)ByteUtils.byteToInteger(b,ref currentindex);
        // The remap curves are present only when remap is enabled. Their layout repeats the
        // strength layout: per axis when separateAxes was true, otherwise a single pair.
        noise.remapEnabled = ByteUtils.byteToBoolean(b,ref currentindex);
        if (noise.remapEnabled)
        {
            if (noise.separateAxes)
            {
                noise.remapX = decodeMinMaxCurve(b,ref currentindex);
                noise.remapXMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
                noise.remapY = decodeMinMaxCurve(b,ref currentindex);
                noise.remapYMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
                noise.remapZ = decodeMinMaxCurve(b,ref currentindex);
                noise.remapZMultiplier = ByteUtils.byteToFloat(b,ref currentindex);

            }
            else
            {
                noise.remap = decodeMinMaxCurve(b,ref currentindex);
                noise.remapMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
            }
        }
        // These three curves are always present, whatever the flags, and close out the noise
        // block.
        noise.positionAmount = decodeMinMaxCurve(b,ref currentindex);
        noise.rotationAmount = decodeMinMaxCurve(b,ref currentindex);
        noise.sizeAmount = decodeMinMaxCurve(b,ref currentindex);
    }
    public static void receiveExternalForces(byte[] b, ref int currentindex, ParticleSystem.ExternalForcesModule externalForces)
    {   
       externalForces.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
       // Only the enable flag and the multiplier travel for external forces. Any other setting of
       // this module stays as it was on the receiving system.
       externalForces.multiplier = ByteUtils.byteToFloat(b,ref currentindex);
    }
    public static void receiveRotationBySpeed(byte[] b, ref int currentindex, ParticleSystem.RotationBySpeedModule rotationBySpeed)
    {
        rotationBySpeed.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        rotationBySpeed.separateAxes = ByteUtils.byteToBoolean(b,ref currentindex);
        // Both branches start by writing the x curve and multiplier. The separate-axes branch then
        // adds y and z, so the two layouts differ only by the extra four values.
        if (rotationBySpeed.separateAxes)
        {
            rotationBySpeed.x = decodeMinMaxCurve(b,ref currentindex);
            rotationBySpeed.xMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
            rotationBySpeed.y = decodeMinMaxCurve(b,ref currentindex);
            rotationBySpeed.yMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
            rotationBySpeed.z = decodeMinMaxCurve(b,ref currentindex);
            rotationBySpeed.zMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        }
        else
        {
            rotationBySpeed.x = decodeMinMaxCurve(b,ref currentindex);
            rotationBySpeed.xMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        }
        // The speed range comes last and is always read, after either branch.
        rotationBySpeed.range = ByteUtils.byteToVector2(b,ref currentindex);

    }
    public static void receiveRotationOverLifeTime(byte[] b, ref int currentindex, ParticleSystem.RotationOverLifetimeModule rotationOverLifetime)
    {
        rotationOverLifetime.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        rotationOverLifetime.separateAxes = ByteUtils.byteToBoolean(b, ref currentindex);
        // The same layout as rotation by speed, but without a trailing range. Separate axes mean
        // three curve pairs; otherwise one pair is written to x.
        if (rotationOverLifetime.separateAxes)
        {
            rotationOverLifetime.x = decodeMinMaxCurve(b, ref currentindex);
            rotationOverLifetime.xMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            rotationOverLifetime.y = decodeMinMaxCurve(b, ref currentindex);
            rotationOverLifetime.yMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            rotationOverLifetime.z = decodeMinMaxCurve(b, ref currentindex);
            rotationOverLifetime.zMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            
        }
        else
        {
            rotationOverLifetime.x = decodeMinMaxCurve(b, ref currentindex);
            rotationOverLifetime.xMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        }
    }
    public static void receiveTextureSheetAnimation(byte[] b, ref int currentindex, ParticleSystem.TextureSheetAnimationModule textureSheetAnimation)
    {

        textureSheetAnimation.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        textureSheetAnimation.mode = (ParticleSystemAnimationMode)ByteUtils.byteToInteger(b,ref currentindex);
        // In Grid mode, tile counts and the animation type are read. In any other mode, a sprite
        // list follows instead, so the mode value chooses between two different byte layouts.
        if (textureSheetAnimation.mode == ParticleSystemAnimationMode.Grid)
        {
            textureSheetAnimation.numTilesX = ByteUtils.byteToInteger(b,ref currentindex);
            textureSheetAnimation.numTilesY = ByteUtils.byteToInteger(b,ref currentindex);
            textureSheetAnimation.animation = (ParticleSystemAnimationType)ByteUtils.byteToInteger(b, ref currentindex);
            // useRandomRow is present only for SingleRow animation. For whole-sheet animation, the
            // next bytes are already frameOverTime.
            if (textureSheetAnimation.animation == ParticleSystemAnimationType.SingleRow)
                textureSheetAnimation.useRandomRow = ByteUtils.byteToBoolean(b, ref currentindex);
        }
        else
        {
            // The sprite count is used directly as the loop bound. Each entry is one integer id,
            // and an id of -1 is consumed but adds nothing. Sprites are appended to the module's
            // existing list.
            int sprites = ByteUtils.byteToInteger(b, ref currentindex);
            for(int i = 0; i< sprites;i++)
            {
                int id = ByteUtils.byteToInteger(b, ref currentindex);
                if (id != -1)
                {
                    textureSheetAnimation.AddSprite(ReceiverUtils.sprites[id]);
                }
            }
        }
     
        // These trailing fields are read regardless of mode, so both branches above must leave the
        // index at the same logical point.
        textureSheetAnimation.frameOverTime = decodeMinMaxCurve(b, ref currentindex);
        textureSheetAnimation.frameOverTimeMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        textureSheetAnimation.cycleCount = ByteUtils.byteToInteger(b, ref currentindex);
        // flipU and flipV are sent as floats, matching the type of the Unity properties.
        textureSheetAnimation.flipU = ByteUtils.byteToFloat(b,ref currentindex);
        textureSheetAnimation.flipV = ByteUtils.byteToFloat(b,ref currentindex);
        textureSheetAnimation.uvChannelMask = (UVChannelFlags)ByteUtils.byteToInteger(b, ref currentindex);

    }
    public static void receiveSizeBySpeed(byte[] b, ref int currentindex, ParticleSystem.SizeBySpeedModule sizeBySpeed)
    {
        sizeBySpeed.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        sizeBySpeed.separateAxes = ByteUtils.byteToBoolean(b, ref currentindex);
        // With separate axes, X, Y and Z pairs follow. Otherwise a single size curve and
        // multiplier follow. The range is read in both cases.
        if (sizeBySpeed.separateAxes)
        {
            sizeBySpeed.x = decodeMinMaxCurve(b, ref currentindex);
            sizeBySpeed.xMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            sizeBySpeed.y = decodeMinMaxCurve(b, ref currentindex);
            sizeBySpeed.yMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            sizeBySpeed.z = decodeMinMaxCurve(b, ref currentindex);
            sizeBySpeed.zMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        }
        else
        {
            sizeBySpeed.size = decodeMinMaxCurve(b, ref currentindex);
            sizeBySpeed.sizeMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        }

        sizeBySpeed.range = ByteUtils.byteToVector2(b,ref currentindex);

    }
    public static void receiveSizeOverLifeTime(byte[] b, ref int currentindex, ParticleSystem.SizeOverLifetimeModule sizeOverLifetime)
    {
        sizeOverLifetime.enabled = ByteUtils.byteToBoolean(b,ref currentindex);
        sizeOverLifetime.separateAxes = ByteUtils.byteToBoolean(b, ref currentindex);
        // Identical branching to size by speed, minus the trailing range vector.
        if(sizeOverLifetime.separateAxes)
        {
            sizeOverLifetime.x = decodeMinMaxCurve(b, ref currentindex);
            sizeOverLifetime.xMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            sizeOverLifetime.y = decodeMinMaxCurve(b, ref currentindex);
            sizeOverLifetime.yMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            sizeOverLifetime.z = decodeMinMaxCurve(b, ref currentindex);
            sizeOverLifetime.zMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        }
        else
        {
            sizeOverLifetime.size = decodeMinMaxCurve(b, ref currentindex);
            sizeOverLifetime.sizeMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        }
    }
    public static void receiveColorBySpeed(byte[] b, ref int currentindex, ParticleSystem.ColorBySpeedModule colorBySpeed)
    {
        colorBySpeed.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        // The gradient decoder consumes a variable number of bytes, and the range vector follows
        // immediately after it.
        colorBySpeed.color = decodeMinMaxGradient(b,ref currentindex);
        colorBySpeed.range = ByteUtils.byteToVector2(b, ref currentindex);
    }
    public static void receiveColorOverLifeTime(byte[] b, ref int currentindex, ParticleSystem.ColorOverLifetimeModule colorOverLifetime)
    {
        colorOverLifetime.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        colorOverLifetime.color = decodeMinMaxGradient(b,ref currentindex);
    }
    public static void receiveForceOverLifeTime(byte[] b, ref int currentindex, ParticleSystem.ForceOverLifetimeModule forceOverLifetime)
    {
        forceOverLifetime.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        // Force always carries all three axes with their multipliers, followed by the simulation
        // space. There is no separate-axes flag here.
        forceOverLifetime.x = decodeMinMaxCurve(b, ref currentindex);
        forceOverLifetime.xMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        forceOverLifetime.y = decodeMinMaxCurve(b, ref currentindex);
        forceOverLifetime.yMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        forceOverLifetime.z = decodeMinMaxCurve(b, ref currentindex);
        forceOverLifetime.zMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        forceOverLifetime.space = (ParticleSystemSimulationSpace)ByteUtils.byteToInteger(b, ref currentindex);


    }
    public static void receiveInheritVelocity(byte[] b, ref int currentindex, ParticleSystem.InheritVelocityModule inheritVelocity)
    {
        inheritVelocity.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        inheritVelocity.mode = (ParticleSystemInheritVelocityMode)ByteUtils.byteToInteger(b,ref currentindex);
        // Only the mode and the multiplier are sent. The module's curve shape on the receiving
        // system is kept as it was.
        inheritVelocity.curveMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
    }
    public static void receiveLimitVelocity(byte[] b, ref int currentindex, ParticleSystem.LimitVelocityOverLifetimeModule limitVelocity)
    {
        limitVelocity.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        limitVelocity.separateAxes = ByteUtils.byteToBoolean(b , ref currentindex);
        // Simulation space is part of the separate-axes layout only. When the flag is false, the
        // stream has the single limit pair followed directly by dampen.
        if (limitVelocity.separateAxes)
        {
            limitVelocity.limitX = decodeMinMaxCurve(b, ref currentindex);
            limitVelocity.limitXMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            limitVelocity.limitY = decodeMinMaxCurve(b, ref currentindex);
            limitVelocity.limitYMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            limitVelocity.limitZ = decodeMinMaxCurve(b, ref currentindex);
            limitVelocity.limitZMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
            limitVelocity.space = (ParticleSystemSimulationSpace)ByteUtils.byteToInteger(b, ref currentindex);
        }
        else
        {
            limitVelocity.limit = decodeMinMaxCurve(b, ref currentindex);
            limitVelocity.limitMultiplier = ByteUtils.byteToFloat(b, ref currentindex);
        }
        // dampen is read after either branch and ends the block.
        limitVelocity.dampen = ByteUtils.byteToFloat(b, ref currentindex);
    }
    public static void receiveVelocity(byte[] b, ref int currentindex, ParticleSystem.VelocityOverLifetimeModule velocityOverLifetime)
    {

        velocityOverLifetime.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        // The three velocity curves are read without multipliers, then the simulation space
        // integer.
        velocityOverLifetime.x = decodeMinMaxCurve(b, ref currentindex);
        velocityOverLifetime.y = decodeMinMaxCurve(b, ref currentindex);
        velocityOverLifetime.z = decodeMinMaxCurve(b, ref currentindex);
        velocityOverLifetime.space = (ParticleSystemSimulationSpace)ByteUtils.byteToInteger(b, ref currentindex);

    }
    public static void receiveShape(byte[] b, ref int currentindex, ParticleSystem.ShapeModule shape)
    {
        shape.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        shape.shapeType = (ParticleSystemShapeType)ByteUtils.byteToInteger(b, ref currentindex);

        // Radius and radius thickness are present for the five round shapes only. For example, a
        // Cone reads radius and thickness here, arc, arcMode and arcSpread next, an arcSpeed curve
        // if the mode is Loop or PingPong, and then its angle. A Sphere reads only the two radius
        // floats before the common position, rotation and scale fields.
        if (shape.shapeType == ParticleSystemShapeType.Cone || 
            shape.shapeType == ParticleSystemShapeType.Sphere||
            shape.shapeType == ParticleSystemShapeType.Hemisphere||
            shape.shapeType == ParticleSystemShapeType.Donut||
            shape.shapeType == ParticleSystemShapeType.Circle)
        {
            shape.radius = ByteUtils.byteToFloat(b, ref currentindex);
            shape.radiusThickness = ByteUtils.byteToFloat(b,ref currentindex);
        }

        if (shape.shapeType == ParticleSystemShapeType.Cone || 
            shape.shapeType == ParticleSystemShapeType.Donut||
            shape.shapeType == ParticleSystemShapeType.Circle)
        {
            shape.arc=ByteUtils.byteToFloat(b,ref currentindex);
            shape.arcMode = (ParticleSystemShapeMultiModeValue)ByteUtils.byteToInteger(b,ref currentindex);
            shape.arcSpread = ByteUtils.byteToFloat(b,ref currentindex);
            // arcSpeed is present only for the animated arc modes. For any other arc mode, the
            // next value read belongs to the shape-specific block that follows.
            if (shape.arcMode == ParticleSystemShapeMultiModeValue.Loop ||
                shape.arcMode == ParticleSystemShapeMultiModeValue.PingPong)
            {
                shape.arcSpeed = decodeMinMaxCurve(b,ref currentindex);
            }
        }
      

        // Donut and Cone each add one extra float, and they cannot both apply. No other shape type
        // has bytes in this step.
        if(shape.shapeType == ParticleSystemShapeType.Donut)

        {
            shape.donutRadius = ByteUtils.byteToFloat(b,ref currentindex);
        }
        else if (shape.shapeType == ParticleSystemShapeType.Cone)
        {
            shape.angle = ByteUtils.byteToFloat(b,ref currentindex);
        }

        if (shape.shapeType == ParticleSystemShapeType.MeshRenderer ||
            shape.shapeType == ParticleSystemShapeType.Mesh ||
            shape.shapeType == ParticleSystemShapeType.SkinnedMeshRenderer)
        {
            shape.meshShapeType = (ParticleSystemMeshShapeType)ByteUtils.byteToInteger(b, ref currentindex);
            shape.useMeshMaterialIndex = ByteUtils.byteToBoolean(b, ref currentindex);
            // The material index is present only when useMeshMaterialIndex is true. normalOffset
            // always follows.
            if(shape.useMeshMaterialIndex)
            {
                shape.meshMaterialIndex = ByteUtils.byteToInteger(b, ref currentindex);
            }
            shape.normalOffset = ByteUtils.byteToFloat(b, ref currentindex);

            // The mesh id's meaning depends on the shape type. For MeshRenderer, the mesh goes
            // into the MeshFilter beside the shape's existing renderer. For Mesh, it is set on the
            // module. For SkinnedMeshRenderer, it becomes the sharedMesh of the existing skinned
            // renderer. The first and last cases rely on the module already having that renderer
            // assigned.
            if(shape.shapeType==ParticleSystemShapeType.MeshRenderer)
            {
                int id = ByteUtils.byteToInteger(b, ref currentindex);
                shape.meshRenderer.GetComponent<MeshFilter>().mesh = ReceiverUtils.meshes[id];
            }
            else if(shape.shapeType == ParticleSystemShapeType.Mesh)
            {
                int id = ByteUtils.byteToInteger(b, ref currentindex);
                shape.mesh=ReceiverUtils.meshes[id];
            }
            else
            {
                int id = ByteUtils.byteToInteger(b, ref currentindex);
                shape.skinnedMeshRenderer.sharedMesh=ReceiverUtils.meshes[id];
            }

        }

        // BoxEdge reuses radius and the arc mode fields, but it has no arc value. The layout is
        // radius, arcMode, arcSpread, then arcSpeed only for Loop or PingPong.
        if(shape.shapeType == ParticleSystemShapeType.BoxEdge)
        {
            shape.radius = ByteUtils.byteToFloat(b, ref currentindex);
            shape.arcMode = (ParticleSystemShapeMultiModeValue)ByteUtils.byteToInteger(b, ref currentindex);
            shape.arcSpread = ByteUtils.byteToFloat(b, ref currentindex);
            if (shape.arcMode == ParticleSystemShapeMultiModeValue.Loop ||
                shape.arcMode == ParticleSystemShapeMultiModeValue.PingPong)
            {
                shape.arcSpeed = decodeMinMaxCurve(b, ref currentindex);
            }
        }

        // Transform and randomisation values are common to every shape type and always end the
        // shape block.
        shape.position = ByteUtils.byteToVector3(b, ref currentindex);
        shape.rotation = ByteUtils.byteToVector3(b, ref currentindex);
        shape.scale = ByteUtils.byteToVector3(b, ref currentindex);
        shape.alignToDirection = ByteUtils.byteToBoolean(b, ref currentindex);
        shape.randomPositionAmount = ByteUtils.byteToFloat(b, ref currentindex);
  
        shape.randomDirectionAmount = ByteUtils.byteToFloat(b, ref currentindex);
        shape.sphericalDirectionAmount = ByteUtils.byteToFloat(b, ref currentindex);
    }
    public static void receiveRenderer(byte[] b, ref int currentindex, ParticleSystemRenderer renderer)
    {
        renderer.enabled = ByteUtils.byteToBoolean(b, ref currentindex);
        renderer.renderMode = (ParticleSystemRenderMode)ByteUtils.byteToInteger(b, ref currentindex);
        renderer.normalDirection = ByteUtils.byteToFloat(b,ref currentindex);

        // readCount rejects negative counts and counts larger than the number of bytes left.
        int count = readCount(b, ref currentindex);

        // The array length follows the count even when ids are -1. Those slots stay null, so
        // material positions on the renderer keep the sender's order.
        Material[] materials = new Material[count];
        for (int i = 0; i < count; i++)
        {
            int id = ByteUtils.byteToInteger(b, ref currentindex);
            // Each material id is logged as it is read.
            Debug.Log("idMaterial use for renderer = " + id);
            if (id != -1)
            {
                materials[i] = ReceiverUtils.materials[id];
            }
        }
        // The whole array is assigned at once, so it replaces the renderer's shared materials. A
        // count of zero leaves the renderer with none.
        renderer.sharedMaterials = materials;

        renderer.sortMode = (ParticleSystemSortMode)ByteUtils.byteToInteger(b, ref currentindex);
        renderer.sortingFudge = ByteUtils.byteToFloat(b,ref currentindex);
        renderer.minParticleSize = ByteUtils.byteToFloat(b,ref currentindex);
        renderer.maxParticleSize = ByteUtils.byteToFloat(b,ref currentindex);
        renderer.alignment = (ParticleSystemRenderSpace)ByteUtils.byteToInteger(b,ref currentindex);
        renderer.pivot=ByteUtils.byteToVector3(b,ref currentindex);
        renderer.maskInteraction=(SpriteMaskInteraction)ByteUtils.byteToInteger(b,ref currentindex);
        // This integer is read and its value dropped. The read only moves the index past a field
        // that this method does not apply, so that the shadow mode read next lines up.
        ByteUtils.byteToInteger(b, ref currentindex);
        renderer.shadowCastingMode = (ShadowCastingMode)ByteUtils.byteToInteger(b, ref currentindex);
        renderer.receiveShadows = ByteUtils.byteToBoolean(b, ref currentindex);
        renderer.motionVectorGenerationMode = (MotionVectorGenerationMode)ByteUtils.byteToInteger(b, ref currentindex);
        // The sorting layer is set twice, first by ID and then by name. Both properties refer to
        // the same layer, so the name, applied last, decides the final layer.
        renderer.sortingLayerID = ByteUtils.byteToInteger(b, ref currentindex);
        renderer.sortingLayerName = ByteUtils.byteToString(b, ref currentindex);
        renderer.sortingOrder = ByteUtils.byteToInteger(b,ref currentindex);
        renderer.lightProbeUsage = (LightProbeUsage)ByteUtils.byteToInteger(b,ref currentindex);
        // Reflection probe usage is the final field of the whole particle-system snapshot.
        renderer.reflectionProbeUsage = (ReflectionProbeUsage)ByteUtils.byteToInteger(b, ref currentindex);
    }
    public static void receiveMainModule(byte[] b, ref int currentindex, ParticleSystem ps, ParticleSystem.MainModule main)
    {
        // The playing flag and the duration are read before the system is touched. Unity only
        // allows duration to change while the system is not playing, so the system is stopped and
        // cleared first, then the duration is set, and then it is played or stopped to match the
        // sender.
        bool isplaying = ByteUtils.byteToBoolean(b,ref currentindex);
        float duration = ByteUtils.byteToFloat(b, ref currentindex);
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        main.duration = duration;

        if (isplaying)
            ps.Play();
        else
            ps.Stop();

        main.loop = ByteUtils.byteToBoolean(b,ref currentindex);
        main.prewarm = ByteUtils.byteToBoolean(b,ref currentindex);
        // The start delay pair is present only when prewarm was sent as true. Otherwise the stream
        // moves straight to start lifetime, and the local start delay is left unchanged.
        if (main.prewarm)
        {
            main.startDelay = decodeMinMaxCurve(b,ref currentindex);
            main.startDelayMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        }
        main.startLifetime = decodeMinMaxCurve(b,ref currentindex);
        main.startLifetimeMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        main.startSpeed = decodeMinMaxCurve(b,ref currentindex);
        main.startSpeedMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        main.startSize3D = ByteUtils.byteToBoolean(b,ref currentindex);

        // startSize3D chooses between three per-axis curve pairs and one shared pair. Rotation
        // below follows the same pattern with its own flag.
        if (main.startSize3D)
        {
            main.startSizeX = decodeMinMaxCurve(b,ref currentindex);
            main.startSizeXMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
            main.startSizeY = decodeMinMaxCurve(b,ref currentindex);
            main.startSizeYMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
            main.startSizeZ = decodeMinMaxCurve(b,ref currentindex);
            main.startSizeZMultiplier = ByteUtils.byteToFloat(b,ref currentindex);

        }
        else
        {
            main.startSize = decodeMinMaxCurve(b,ref currentindex);
            main.startSizeMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        }

        main.startRotation3D = ByteUtils.byteToBoolean(b,ref currentindex);
        if (main.startRotation3D)
        {
            main.startRotationX = decodeMinMaxCurve(b,ref currentindex);
            main.startRotationXMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
            main.startRotationY = decodeMinMaxCurve(b,ref currentindex);
            main.startRotationYMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
            main.startRotationZ = decodeMinMaxCurve(b,ref currentindex);
            main.startRotationZMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        }
        else
        {
            main.startRotation = decodeMinMaxCurve(b,ref currentindex);
            main.startRotationMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        }
        // flipRotation, start color, gravity and simulation space always follow the rotation
        // block. Gravity comes as a full curve with no separate multiplier.
        main.flipRotation = ByteUtils.byteToFloat(b,ref currentindex);
        main.startColor = decodeMinMaxGradient(b,ref currentindex);
        main.gravityModifier = decodeMinMaxCurve(b,ref currentindex);
        main.simulationSpace = (ParticleSystemSimulationSpace)ByteUtils.byteToInteger(b, ref currentindex);

        main.simulationSpeed = ByteUtils.byteToFloat(b,ref currentindex);
        main.scalingMode = (ParticleSystemScalingMode)ByteUtils.byteToInteger(b,ref currentindex);
        main.playOnAwake =ByteUtils.byteToBoolean(b,ref currentindex);
        main.emitterVelocityMode = (ParticleSystemEmitterVelocityMode)ByteUtils.byteToInteger(b,ref currentindex);
        // maxParticles is the last field of the main module; emission begins at the next byte.
        main.maxParticles = ByteUtils.byteToInteger(b,ref currentindex);

    }
    public static void receiveEmission(byte[] b,ref int currentindex, ParticleSystem.EmissionModule emission)
    {
        emission.enabled = ByteUtils.byteToBoolean(b,ref currentindex);
        emission.rateOverTime = decodeMinMaxCurve(b,ref currentindex);
        emission.rateOverTimeMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        emission.rateOverDistance = decodeMinMaxCurve(b,ref currentindex);
        emission.rateOverDistanceMultiplier = ByteUtils.byteToFloat(b,ref currentindex);
        // Every burst uses at least one byte, so readCount's check against the remaining length
        // holds for this loop. An empty list still calls SetBursts, which leaves the system with
        // no bursts.
        int count = readCount(b,ref currentindex);
        ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[count];
        for (int i = 0; i < count; i++)
        {
            // Burst is a struct, but indexing the array writes into the element in place. Counts
            // are read as shorts, and repeatInterval is read before time, so the order differs
            // from the order the fields are assigned in code.
            bursts[i].minCount = ByteUtils.byteToShort(b,ref currentindex);
            bursts[i].maxCount = ByteUtils.byteToShort(b, ref currentindex);
            bursts[i].repeatInterval = ByteUtils.byteToFloat(b,ref currentindex);
            bursts[i].time = ByteUtils.byteToFloat(b,ref currentindex);
            bursts[i].cycleCount = ByteUtils.byteToInteger(b,ref currentindex);
        }
        emission.SetBursts(bursts);
    }

    /// <summary>
    /// Reads a mode integer and then only the data that mode needs: one gradient, one color, two
    /// colors or two gradients. For any other mode value, no further bytes are consumed, so only
    /// the mode integer is used.
    /// </summary>
    public static ParticleSystem.MinMaxGradient decodeMinMaxGradient(byte[] b, ref int currentindex)
    {
        ParticleSystem.MinMaxGradient value = new ParticleSystem.MinMaxGradient();
        value.mode = (ParticleSystemGradientMode)ByteUtils.byteToInteger(b, ref currentindex);
        
        if (value.mode == ParticleSystemGradientMode.Gradient)
        {
            value.gradient = decodeGradient(b, ref currentindex);
        }
        else if (value.mode == ParticleSystemGradientMode.Color)
        {
            value.color = ByteUtils.byteToColor(b, ref currentindex);
        }
        else if (value.mode == ParticleSystemGradientMode.TwoColors)
        {
            value.colorMin = ByteUtils.byteToColor(b, ref currentindex);
            value.colorMax = ByteUtils.byteToColor(b, ref currentindex);
        }
        else if (value.mode == ParticleSystemGradientMode.TwoGradients)
        {
            value.gradientMin = decodeGradient(b, ref currentindex);
            value.gradientMax = decodeGradient(b, ref currentindex);
        }
        return value;
    }

    /// <summary>
    /// Reads the gradient mode, then a counted list of color keys and a counted list of alpha keys.
    /// Both lists are bounded by readCount. A zero count gives an empty key array, which is
    /// assigned as is.
    /// </summary>
    public static Gradient decodeGradient(byte[] b, ref int currentindex)
    {
        Gradient g = new Gradient();
        g.mode = (GradientMode)ByteUtils.byteToInteger(b, ref currentindex);
        int color = readCount(b, ref currentindex);
        GradientColorKey[] colorKey = new GradientColorKey[color];
        for (int i = 0; i < color; i++)
        {
            // C# evaluates arguments left to right, so each key is read as the color followed by
            // its time. Swapping the arguments would change the wire layout.
            colorKey[i] = new GradientColorKey(ByteUtils.byteToColor(b, ref currentindex), ByteUtils.byteToFloat(b, ref currentindex));
        }
        g.colorKeys = colorKey;
        int alpha = readCount(b, ref currentindex);
        GradientAlphaKey[] alphaKeys = new GradientAlphaKey[alpha];
        for (int i = 0; i < alpha; i++)
        {
            // Alpha keys are read as the alpha value, then the time.
            alphaKeys[i] = new GradientAlphaKey(ByteUtils.byteToFloat(b, ref currentindex), ByteUtils.byteToFloat(b, ref currentindex));
        }
        g.alphaKeys = alphaKeys;
        return g;
    }

    /// <summary>
    /// The layout mirrors decodeMinMaxGradient. A Constant takes one float, TwoConstants take min
    /// then max, Curve takes one encoded curve, and TwoCurves take min then max curves. For any
    /// other mode value, only the mode integer is consumed. For example, the bytes for mode
    /// TwoConstants followed by the floats 1.5 and 3 yield a random range between 1.5 and 3.
    /// </summary>
    public static ParticleSystem.MinMaxCurve decodeMinMaxCurve(byte[] b, ref int currentindex)
    {
        ParticleSystem.MinMaxCurve value = new ParticleSystem.MinMaxCurve();
        value.mode = (ParticleSystemCurveMode)ByteUtils.byteToInteger(b, ref currentindex);
        if (value.mode == ParticleSystemCurveMode.Constant)
        {
            value.constant = ByteUtils.byteToFloat(b, ref currentindex);
        }
        else if (value.mode == ParticleSystemCurveMode.TwoConstants)
        {
            value.constantMin = ByteUtils.byteToFloat(b, ref currentindex);
            value.constantMax = ByteUtils.byteToFloat(b, ref currentindex);
        }
        else if (value.mode == ParticleSystemCurveMode.Curve)
        {
            value.curve = decodeCurve(b, ref currentindex);
        }
        else if (value.mode == ParticleSystemCurveMode.TwoCurves)
        {
            value.curveMin = decodeCurve(b, ref currentindex);
            value.curveMax = decodeCurve(b, ref currentindex);
        }

        return value;
    }

    // Every element that follows a count takes at least one byte of the stream.
    private static int readCount(byte[] b, ref int currentindex)
    {
        // Example: with a 100-byte buffer and the index at 96 after this read, a count of 5 throws
        // because only 4 bytes remain. A count of 4 passes.
        int count = ByteUtils.byteToInteger(b, ref currentindex);
        if (count < 0 || count > b.Length - currentindex)
            throw new System.IndexOutOfRangeException("Element count " + count + " does not fit the remaining data");
        return count;
    }

    /// <summary>
    /// Each key carries only a time and a value, with no tangents. The key count is read directly
    /// and not checked by readCount, so a negative count yields an empty curve.
    /// </summary>
    public static AnimationCurve decodeCurve(byte[] b, ref int currentIndex)
    {
        AnimationCurve curve = new AnimationCurve();
        int keyCount = ByteUtils.byteToInteger(b, ref currentIndex);
        for (int i = 0; i < keyCount; i++)
        {
            float time = ByteUtils.byteToFloat(b, ref currentIndex);
            float value = ByteUtils.byteToFloat(b, ref currentIndex);
            // Keys are added in stream order through AddKey, which places each one by its time
            // within the curve.
            curve.AddKey(new Keyframe(time, value));
        }
        return curve;
    }
   
}
