/// <summary>
/// Per-level stats for one card instance tied to an archetype ID: cost, range, speed, health,
/// damage, timing and targeting flags. GetConfigFromData returns a new default EntityConfig and
/// copies none of these fields into it.
/// </summary>
public class cardInstances{
	public cardInstances ()
	{
	}
	
	public string archetypeID {get;set;}
	public string newName{ get; set; }
	public int level {get;set;}
	public int count {get;set;}
	public float cost{ get; set; }
	public float range{ get; set; }
	public float moveSpeed{ get; set; }
	public float maxHealth{ get; set; }
	public float attackSpeed{ get; set; }
	public float damage{ get; set; }
	public float areaDamageRadius{ get; set; }
	public float lifetime{ get; set; }
	public bool cannotAttackGroundUnits{ get; set; }
	public bool cannotAttackAirUnits{ get; set; }
	public bool bStun{ get; set; }
	public string UnitType{ get; set; }
	public string CardType{ get; set; }
	public float prodTime{ get; set; }
	public float duration{ get; set;}
	public float TowerDamage{ get; set;}

	public EntityConfig GetConfigFromData()
	{
		return new EntityConfig ();
	}
}
