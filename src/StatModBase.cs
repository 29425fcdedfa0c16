/*
 * Base for stat modifiers whose subclasses implement UpdateStatMod and raise tick and expiry
 * events; name, type and value all come from the definition passed to Setup.
 */
using System;

public abstract class StatModBase : IStatMod {
   /// <summary>
   /// Starts with an empty handler, so FireOnExpired can invoke it even when nothing has
   /// subscribed.
   /// </summary>
   public event Action<IStatMod> OnExpired = (IStatMod thisStatMod) => { };
   public event Action<IStatMod> OnTick;
   public StatModDefinition Definition { get; private set; }
   /// <summary>
   /// These three read through Definition, so Setup must run before any of them is used.
   /// </summary>
   public string StatName => Definition.StatName;
   public StatModType Type => Definition.Type;
   public float Value => Definition.Value;
   public OriginDefinition Origin { get; private set; }

   public virtual void Setup(StatModDefinition definition, OriginDefinition origin) {
      Definition = definition;
      Origin = origin;
   }

   public bool MatchesStatModDefinition(StatModDefinition definition) {
      return definition.Equals(Definition);
   }

   protected void FireOnTick() {
      OnTick(this);
   }

   public abstract void UpdateStatMod();

   protected void FireOnExpired() {
      OnExpired(this);
   }
}
