// Stand-in for the Unity engine (not rebuilt): the particle system as plain state. Its modules are
// classes, so that setting a module taken from the system changes the system, as in the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum GradientMode { Blend, Fixed }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
    public enum ParticleSystemEmitterVelocityMode { Transform, Rigidbody }
    public enum ParticleSystemInheritVelocityMode { Initial, Current }
    public enum ParticleSystemShapeType { Sphere, Hemisphere, Cone, Box, Mesh, Circle, MeshRenderer, SkinnedMeshRenderer, BoxEdge, Donut }
    public enum ParticleSystemShapeMultiModeValue { Random, Loop, PingPong, BurstSpread }
    public enum ParticleSystemMeshShapeType { Vertex, Edge, Triangle }
    public enum ParticleSystemNoiseQuality { Low, Medium, High }
    public enum ParticleSystemSubEmitterType { Birth, Collision, Death }
    public enum ParticleSystemSubEmitterProperties { InheritNothing, InheritEverything }
    public enum ParticleSystemAnimationMode { Grid, Sprites }
    public enum ParticleSystemAnimationType { WholeSheet, SingleRow }
    public enum ParticleSystemTrailTextureMode { Stretch, Tile }
    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh }
    public enum ParticleSystemSortMode { None, Distance, OldestInFront, YoungestInFront }
    public enum ParticleSystemRenderSpace { View, World, Local, Facing }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public readonly List<Keyframe> keys = new List<Keyframe>();
        /// <summary>
        /// Appends and returns the new last index, whereas Unity inserts the key in time order and
        /// refuses a second key at the same time.
        /// </summary>
        public int AddKey(Keyframe key)
        {
            keys.Add(key);
            return keys.Count - 1;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientMode mode;
        public GradientColorKey[] colorKeys;
        public GradientAlphaKey[] alphaKeys;
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public float normalDirection, sortingFudge, minParticleSize, maxParticleSize;
        public ParticleSystemSortMode sortMode;
        public ParticleSystemRenderSpace alignment;
        public Vector3 pivot;
        public SpriteMaskInteraction maskInteraction;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Stays where it was set; Engine.Frame never advances it.
        /// </summary>
        public float time { get; set; }
        /// <summary>
        /// Only sets the flag: no particles are simulated and child systems are not played, unlike
        /// Unity.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Both arguments are ignored, so nothing is cleared and time is not reset, even for
        /// StopEmittingAndClear.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isPlaying = false;

        public MainModule main { get; } = new MainModule();
        public EmissionModule emission { get; } = new EmissionModule();
        public ShapeModule shape { get; } = new ShapeModule();
        public VelocityOverLifetimeModule velocityOverLifetime { get; } = new VelocityOverLifetimeModule();
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime { get; } = new LimitVelocityOverLifetimeModule();
        public InheritVelocityModule inheritVelocity { get; } = new InheritVelocityModule();
        public ForceOverLifetimeModule forceOverLifetime { get; } = new ForceOverLifetimeModule();
        public ColorOverLifetimeModule colorOverLifetime { get; } = new ColorOverLifetimeModule();
        public ColorBySpeedModule colorBySpeed { get; } = new ColorBySpeedModule();
        public SizeOverLifetimeModule sizeOverLifetime { get; } = new SizeOverLifetimeModule();
        public SizeBySpeedModule sizeBySpeed { get; } = new SizeBySpeedModule();
        public RotationOverLifetimeModule rotationOverLifetime { get; } = new RotationOverLifetimeModule();
        public RotationBySpeedModule rotationBySpeed { get; } = new RotationBySpeedModule();
        public ExternalForcesModule externalForces { get; } = new ExternalForcesModule();
        public NoiseModule noise { get; } = new NoiseModule();
        public SubEmittersModule subEmitters { get; } = new SubEmittersModule();
        public TextureSheetAnimationModule textureSheetAnimation { get; } = new TextureSheetAnimationModule();
        public TrailModule trails { get; } = new TrailModule();
        public LightsModule lights { get; } = new LightsModule();

        public struct Burst
        {
            public short minCount, maxCount;
            public float repeatInterval, time;
            public int cycleCount;
        }

        /// <summary>
        /// A class here, where Unity's MinMaxCurve and MinMaxGradient are structs, so one instance
        /// assigned to two modules is shared by them.
        /// </summary>
        public class MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant, constantMin, constantMax;
            public AnimationCurve curve, curveMin, curveMax;
        }

        public class MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Gradient gradient, gradientMin, gradientMax;
            public Color color, colorMin, colorMax;
        }

        /// <summary>
        /// Every field starts at zero, false or null, unlike a new Unity system, which loops, plays
        /// on awake, has emission on and gives duration, lifetime and speed a value of five.
        /// </summary>
        public class MainModule
        {
            public float duration, startDelayMultiplier, startLifetimeMultiplier, startSpeedMultiplier;
            public bool loop, prewarm, startSize3D, startRotation3D, playOnAwake;
            public MinMaxCurve startDelay, startLifetime, startSpeed, startSize, startSizeX, startSizeY, startSizeZ;
            public float startSizeMultiplier, startSizeXMultiplier, startSizeYMultiplier, startSizeZMultiplier;
            public MinMaxCurve startRotation, startRotationX, startRotationY, startRotationZ, gravityModifier;
            public float startRotationMultiplier, startRotationXMultiplier, startRotationYMultiplier, startRotationZMultiplier;
            public float flipRotation, simulationSpeed;
            public MinMaxGradient startColor;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode;
            public ParticleSystemEmitterVelocityMode emitterVelocityMode;
            public int maxParticles;
        }

        public class EmissionModule
        {
            public bool enabled;
            public MinMaxCurve rateOverTime, rateOverDistance;
            public float rateOverTimeMultiplier, rateOverDistanceMultiplier;
            public Burst[] bursts = new Burst[0];
            /// <summary>
            /// Keeps the given array itself, not a copy as Unity does, so later edits to that array
            /// show through.
            /// </summary>
            public void SetBursts(Burst[] bursts) => this.bursts = bursts;
        }

        public class ShapeModule
        {
            public bool enabled, useMeshMaterialIndex, alignToDirection;
            public ParticleSystemShapeType shapeType;
            public ParticleSystemShapeMultiModeValue arcMode;
            public ParticleSystemMeshShapeType meshShapeType;
            public float radius, radiusThickness, arc, arcSpread, donutRadius, angle, normalOffset;
            public float randomPositionAmount, randomDirectionAmount, sphericalDirectionAmount;
            public MinMaxCurve arcSpeed;
            public int meshMaterialIndex;
            public MeshRenderer meshRenderer;
            public SkinnedMeshRenderer skinnedMeshRenderer;
            public Mesh mesh;
            public Vector3 position, rotation, scale;
        }

        public class VelocityOverLifetimeModule
        {
            public bool enabled;
            public MinMaxCurve x, y, z;
            public ParticleSystemSimulationSpace space;
        }

        public class LimitVelocityOverLifetimeModule
        {
            public bool enabled, separateAxes;
            public MinMaxCurve limit, limitX, limitY, limitZ;
            public float limitMultiplier, limitXMultiplier, limitYMultiplier, limitZMultiplier, dampen;
            public ParticleSystemSimulationSpace space;
        }

        public class InheritVelocityModule
        {
            public bool enabled;
            public ParticleSystemInheritVelocityMode mode;
            public float curveMultiplier;
        }

        public class ForceOverLifetimeModule
        {
            public bool enabled;
            public MinMaxCurve x, y, z;
            public float xMultiplier, yMultiplier, zMultiplier;
            public ParticleSystemSimulationSpace space;
        }

        public class ColorOverLifetimeModule
        {
            public bool enabled;
            public MinMaxGradient color;
        }

        public class ColorBySpeedModule
        {
            public bool enabled;
            public MinMaxGradient color;
            public Vector2 range;
        }

        public class SizeOverLifetimeModule
        {
            public bool enabled, separateAxes;
            public MinMaxCurve size, x, y, z;
            public float sizeMultiplier, xMultiplier, yMultiplier, zMultiplier;
        }

        public class SizeBySpeedModule : SizeOverLifetimeModule
        {
            public Vector2 range;
        }

        public class RotationOverLifetimeModule
        {
            public bool enabled, separateAxes;
            public MinMaxCurve x, y, z;
            public float xMultiplier, yMultiplier, zMultiplier;
        }

        public class RotationBySpeedModule : RotationOverLifetimeModule
        {
            public Vector2 range;
        }

        public class ExternalForcesModule
        {
            public bool enabled;
            public float multiplier;
        }

        public class NoiseModule
        {
            public bool enabled, separateAxes, damping, remapEnabled;
            public MinMaxCurve strength, strengthX, strengthY, strengthZ, scrollSpeed;
            public float strengthMultiplier, strengthXMultiplier, strengthYMultiplier, strengthZMultiplier;
            public float frequency, octaveScale, octaveMultiplier;
            public int octaveCount;
            public ParticleSystemNoiseQuality quality;
            public MinMaxCurve remap, remapX, remapY, remapZ, positionAmount, rotationAmount, sizeAmount;
            public float remapMultiplier, remapXMultiplier, remapYMultiplier, remapZMultiplier;
        }

        public class SubEmittersModule
        {
            public bool enabled;
            public readonly List<ParticleSystem> subEmitters = new List<ParticleSystem>();
            /// <summary>
            /// Type and properties are dropped; only the system is kept.
            /// </summary>
            public void AddSubEmitter(ParticleSystem subEmitter, ParticleSystemSubEmitterType type, ParticleSystemSubEmitterProperties properties) => subEmitters.Add(subEmitter);
        }

        public class TextureSheetAnimationModule
        {
            public bool enabled, useRandomRow;
            public ParticleSystemAnimationMode mode;
            public ParticleSystemAnimationType animation;
            public int numTilesX, numTilesY, cycleCount;
            public readonly List<Sprite> sprites = new List<Sprite>();
            public void AddSprite(Sprite sprite) => sprites.Add(sprite);
            public MinMaxCurve frameOverTime;
            public float frameOverTimeMultiplier, flipU, flipV;
            public Rendering.UVChannelFlags uvChannelMask;
        }

        public class TrailModule
        {
            public bool enabled, worldSpace, dieWithParticles, sizeAffectsWidth, sizeAffectsLifetime, generateLightingData, inheritParticleColor;
            public MinMaxGradient colorOverLifetime, colorOverTrail;
            public MinMaxCurve lifetime, widthOverTrail;
            public float ratio, minVertexDistance, widthOverTrailMultiplier;
            public ParticleSystemTrailTextureMode textureMode;
        }

        public class LightsModule
        {
            public bool enabled, useRandomDistribution, useParticleColor, sizeAffectsRange, alphaAffectsIntensity;
            public Light light;
            public float ratio, rangeMultiplier, intensityMultiplier;
            public MinMaxCurve range, intensity;
            public int maxLights;
        }
    }
}
