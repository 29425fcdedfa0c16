/*
 * Maps an integer value in the model's generic data to a visual or audio reaction, building on the
 * material offset setter it inherits. Setup validates the chosen VisType, maps ValueToVisualise to
 * the generic-data field it observes, and applies the current value once. After that, each change
 * to that field is forwarded to UpdateVisualisationForValue. Depending on VisType, the value
 * selects a named offset configuration, spawns an effect prefab, sets particle emission rates or
 * plays a mapped audio source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntityViewBehaviour_ValueVisualisation : EntityViewBehaviour_MaterialTextureOffsetSetter
{
    public enum VisualiseType
    {
        None,
        SetMaterialOffset,
        SetAnimatorParameter,
        SpawnEffect,
        ParticleEffectsEmission,
        PlaySound
    }

    public enum AnimatorParameterType
    {
        Trigger,
        Number,
        Boolean
    }

    /// <summary>
    /// None turns the behaviour off: Setup returns before choosing a field, and change
    /// notifications are ignored.
    /// </summary>
    public IncreasableValue ValueToVisualise;
    public VisualiseType VisType;
    public AnimatorUpdateConfig AnimatorConfig;
    public List<ValueToMaterialOffsetMapping> ValueToMaterialOffsetMappings;
    public GameObject EffectPrefab;
    public List<ParticleEmissionConfig> ParticleEmissionConfigs;
    public List<ValueToAudioMapping> AudioSourceMapping;

    [Serializable]
    public struct AnimatorUpdateConfig
    {
        public Animator Animator;
        public string TriggerName;
        public AnimatorParameterType ParameterType;
    }

    [Serializable]
    public struct ValueToMaterialOffsetMapping
    {
        public int Value;
        public string OffsetConfigId;
    }

    [Serializable]
    public struct ParticleEmissionConfig
    {
        public ParticleSystem System;
        public List<IntToIntMapper> EmissionPerValue;
    }
    [Serializable]
    public struct IntToIntMapper
    {
        public int Key;
        public int Value;
    }

    [Serializable]
    public struct ValueToAudioMapping
    {
        public int Value;
        public AudioSource AudioSource;
    }



    /// <summary>
    /// Generic-data key derived from ValueToVisualise in SetupForSelectedValueType. It stays null
    /// when Setup exits early or the value type is unhandled, and then HandleValueChanged ignores
    /// every change.
    /// </summary>
    private string ObservedValueName;

    public override string BehaviourId
    {
        get
        {
            return "ValueVisualisation";
        }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        // The subscription is made before validation, so it exists even when Setup returns early.
        // In that case HandleValueChanged does nothing, because ObservedValueName is still empty.
        Model.GenericData.OnValueChanged += HandleValueChanged;

        if (ValueToVisualise == IncreasableValue.None)
        {
            return;
        }


        // Each type checks the data it needs and returns without observing anything if that data
        // is missing. PlaySound is accepted with no check. SetAnimatorParameter falls through to
        // the default branch and is reported as unhandled.
        switch (VisType)
        {
            case VisualiseType.SetMaterialOffset:
                bool hasOffsetConfigs = OffsetConfigurations != null && OffsetConfigurations.Count > 0;
                bool hasValueToConfigMappings = ValueToMaterialOffsetMappings != null && ValueToMaterialOffsetMappings.Count > 0;

                if (!hasOffsetConfigs || !hasValueToConfigMappings)
                {
                    PrintBehaviourMessage("Missing offset configuration or value to configuration mapping!", LogType.Error);
                    return;
                }
                break;
            case VisualiseType.SpawnEffect:
                if (EffectPrefab == null)
                {
                    PrintBehaviourMessage("Missing value change effect!", LogType.Error);
                    return;
                }
                break;
            case VisualiseType.ParticleEffectsEmission:
                if (ParticleEmissionConfigs == null || ParticleEmissionConfigs.Count == 0)
                {
                    PrintBehaviourMessage("Missing particle effect system config!", LogType.Error);
                    return;
                }
                break;
            case VisualiseType.PlaySound:
                break;
            case VisualiseType.None:
            default:
                PrintBehaviourMessage("Unhandled visualistation type: " + VisType.ToString(), LogType.Error);
                return;
        }

        SetupForSelectedValueType();
        UpdateVisualisationForValue();
    }

    private void HandleValueChanged(string valueName)
    {
        if (ValueToVisualise == IncreasableValue.None)
        {
            return;
        }

        if (string.IsNullOrEmpty(ObservedValueName))
        {
            return;
        }

        if (valueName == ObservedValueName)
        {
            UpdateVisualisationForValue(Model.GenericData.GetInt(ObservedValueName));
        }
    }

    /// <summary>
    /// Reads the current value, so Setup shows the starting state before any change notification
    /// arrives.
    /// </summary>
    private void UpdateVisualisationForValue()
    {
        UpdateVisualisationForValue(Model.GenericData.GetInt(ObservedValueName));
    }

    private void UpdateVisualisationForValue(int newValue)
    {
        switch (VisType)
        {
            case VisualiseType.SetMaterialOffset:
                // Find on a list of structs returns a default mapping (Value 0, no config id) when
                // nothing matches, so comparing Value with the requested value detects a miss.
                ValueToMaterialOffsetMapping mapping = ValueToMaterialOffsetMappings.Find(x => x.Value == newValue);
                if (mapping.Value != newValue)
                {
                    PrintBehaviourMessage("Couldn't find value to offset mapping for value: " + newValue, LogType.Error);
                    return;
                }
                SetMaterialOffsets(mapping.OffsetConfigId);
                break;
            case VisualiseType.SpawnEffect:
                // Visualise with simple effect prefab
                Instantiate(EffectPrefab, Model.OwnEntity.transform.position, Quaternion.identity);
                break;
            case VisualiseType.ParticleEffectsEmission:
                foreach (ParticleEmissionConfig config in ParticleEmissionConfigs)
                {
                    // A missing key yields the default mapper, so the emission rate becomes 0.
                    // With keys 1→10 and 2→25, a value of 3 stops emission.
                    int selectedRate = config.EmissionPerValue.Find(x=>x.Key == newValue).Value;
                    ParticleSystem.EmissionModule module = config.System.emission;
                    // The emission module is a handle onto the particle system, so assigning
                    // rateOverTime on this local copy updates the system itself.
                    module.rateOverTime = new ParticleSystem.MinMaxCurve(selectedRate);
                }
                break;
            case VisualiseType.PlaySound:
                PlayAudioSourceForVal(newValue);
                
                break;
            case VisualiseType.None:
            default:
                break;
        }
    }

    private void PlayAudioSourceForVal(int newValue)
    {
        // An unmapped value returns a default struct whose AudioSource is null, so nothing plays.
        ValueToAudioMapping mapping = AudioSourceMapping.Find(x => x.Value == newValue);
        if (mapping.AudioSource != null)
        {
            mapping.AudioSource.Play();
        }
    }

    private void SetupForSelectedValueType()
    {
        // Only two values have a field name; for example, MoveSpeed observes ChargeState. Any
        // other value logs an error and leaves ObservedValueName unset.
        switch (ValueToVisualise)
        {
            case IncreasableValue.DeathDamageFactorIndex:
                ObservedValueName = "CurrentDeathDamageFactorIndex";
                break;
            case IncreasableValue.MoveSpeed:
                ObservedValueName = "ChargeState";
                break;
            default:
                PrintBehaviourMessage("Unhandled ValueType: " + ValueToVisualise.ToString(), LogType.Error);
                break;
        }
    }

    protected override void OnDestroyBehaviour()
    {
        base.OnDestroyBehaviour();
        Model.GenericData.OnValueChanged -= HandleValueChanged;
    }
}
