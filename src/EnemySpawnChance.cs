using UnityEngine;

// Depository class of spawn chances for enemies, different types of levels can have different types of spawn chances
public class EnemySpawnChance
{
	/// <summary>
	/// Weights for each enemy type; the default constructor gives all four the same 0.25, so they
	/// add to 1.
	/// </summary>
	public float Demolition, Shooter, Flamer, Bomber;
	
	public EnemySpawnChance (float Demolition, float Shooter, float Flamer, float Bomber)
	{
		this.Demolition = Demolition;
		this.Shooter = Shooter;
		this.Flamer = Flamer;
		this.Bomber = Bomber;
	}
	
	public EnemySpawnChance ()
	{
		this.Demolition = 0.25f;
		this.Shooter = 0.25f;
		this.Flamer = 0.25f;
		this.Bomber = 0.25f;
	}
}
