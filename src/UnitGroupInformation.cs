/*
 * Summarises a group of units. The group can be built from unit ids and a level, from live
 * entities, or from existing UnitInformation objects. Its list properties are rebuilt on every
 * access by projecting UnitInformations. The health and cost totals and averages read a named
 * public field by reflection from each entity model or config, and sum the values as floats.
 * Health figures go through EntitiesRepresenting, so every unit needs a live entity; units built
 * from ids have none.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System;

public class UnitGroupInformation
{
    public List<UnitInformation> UnitInformations;


    public UnitGroupInformation(List<string> unitIds, int level)
    {
        UnitInformations = new List<UnitInformation>();
        foreach(string unitId in unitIds)
        {
            UnitInformation unitInfo = new UnitInformation(unitId, level);
            UnitInformations.Add(unitInfo);
        }
    }

    public UnitGroupInformation(List<Entity> entities)
    {
        UnitInformations = new List<UnitInformation>();
        foreach (Entity entity in entities)
        {
            UnitInformation unitInfo = new UnitInformation(entity);
            UnitInformations.Add(unitInfo);
        }
    }

    /// <summary>
    /// Keeps the caller's list instead of copying it, so later changes to that list show up here.
    /// </summary>
    public UnitGroupInformation(List<UnitInformation> unitInfos)
    {
        UnitInformations = unitInfos;
    }

    public List<EntityConfig> EntityConfigs
    {
        get
        {
            List<EntityConfig> configs = new List<EntityConfig>();
            UnitInformations.ForEach((x) => configs.Add(x.EntityConfig));

            return configs;
        }
    }

    public List<Entity> EntitiesRepresenting
    {
        get
        {
            List<Entity> entities = new List<Entity>();
            UnitInformations.ForEach((x) => entities.Add(x.EntityRepresenting));

            return entities;
        }
    }

    public List<EntityModel> EntityModels
    {
        get
        {
            List<EntityModel> models = new List<EntityModel>();
            EntitiesRepresenting.ForEach((x) => models.Add(x.Model));

            return models;
        }
    }

    /// <summary>
    /// Builds the config list first; the result always equals UnitInformations.Count.
    /// </summary>
    public int Count
    {
        get
        {
            return EntityConfigs.Count;
        }
    }

    /// <summary>
    /// The cast truncates the float sum toward zero, for example 12.7 becomes 12.
    /// </summary>
    public int TotalHealth
    {
        get
        {
            return (int)GetSummedValueFromAllEntities("CurrentHealth");
        }
    }

    public float AverageHealth
    {
        get
        {
            return GetAveragedValueFromAllEntities("CurrentHealth");
        }
    }
    
    public int TotalCost
    {
        get
        {
            return (int)GetSummedValueFromAllConfigs("CPCost");
        }
    }
    
    public float AverageCost
    {
        get
        {
            return GetAveragedValueFromAllConfigs("CPCost");
        }
    }

    private float GetAveragedValueFromAllEntities(string fieldName)
    {
        return GetAverageValueFromObjects(fieldName, EntityModels);
    }

    private float GetAveragedValueFromAllConfigs(string fieldName)
    {
        return GetAverageValueFromObjects(fieldName, EntityConfigs);
    }

    private float GetSummedValueFromAllEntities(string fieldName)
    {
        return GetSummedValueFromObjects(fieldName, EntityModels);
    }

    private float GetSummedValueFromAllConfigs(string fieldName)
    {
        return GetSummedValueFromObjects(fieldName, EntityConfigs);
    }

    /// <summary>
    /// Divides the sum by the element count. On a null or empty list the sum is 0 and is returned
    /// undivided, so the average is 0 rather than NaN.
    /// </summary>
    private float GetAverageValueFromObjects<T>(string fieldName, List<T> objects)
    {
        float sum = GetSummedValueFromObjects(fieldName, objects);

        if(objects != null && objects.Count > 0)
        {
            sum /= objects.Count;
        }

        return sum;
    }

    private float GetSummedValueFromObjects<T>(string fieldName, List<T> objects)
    {
        float sum = 0;
        
        if (objects != null && objects.Count > 0)
        {
            // The field is looked up once on the first element's runtime type and reused for every
            // element. Every element must therefore expose that public field, or the lookup result
            // cannot read it.
            Type objectType = objects[0].GetType();
            FieldInfo fieldInfo = objectType.GetField(fieldName);

            foreach (T eObj in objects)
            {
                object value = fieldInfo.GetValue(eObj); 
                
                // TrueSync.FP values are converted with AsFloat and skip the int and float
                // branches.
                if(value.GetType() == typeof(TrueSync.FP))
                {
                    TrueSync.FP fpValue = (TrueSync.FP)value;
                    sum += fpValue.AsFloat();
                    continue;
                }
                
                // These are exact type checks. An int is unboxed as int, and anything else is
                // unboxed as float. A boxed value of another type, such as double, makes the cast
                // throw; that is logged and counted as 0.
                if(value.GetType() == typeof(int))
                {
                    sum += (int)value;
                } else
                {
                    float resultingValue = 0;

                    try
                    {
                        resultingValue = (float)value;
                    } catch(Exception)
                    {
                        Debug.LogError(string.Format("UnitGroupInformation: Unable to cast 'value' ({0}) to float, is of type {1} ", value, value.GetType()));
                    }
                    sum += resultingValue;
                }

            }
        }

        return sum;
    }

}
