using UnityEngine;
/* Random using the classic form of linear congruential pseudorandom number generator (Schrange 1979)
	Incredibly fast
	Our implementation has a period 2^17, because we are using personal seeds at the level manager Start() 
	- Friendly with the use of seeds, (i only use int variables and no floats or doubles)
*/
public class PersonalRNG  
{
	#region Variables
	/// <summary>
	/// The sequence is Xi = (a*Xi + c) mod m; it gives at most m distinct values.
	/// </summary>
	private const int m = 131071;  // Prime
	private const int a = 43690;
	private const int c = 1;
	private int Xi = 2323435;
	public int randomUsages = 0; // Debug to know when to put a new seed (at each play attempt)
	#endregion
	#region Constructor
	// Constructor with initial personal seed
	public PersonalRNG(int initialSeed)
	{
		// A negative seed gives negative results, because % keeps the sign in C#.
		Xi = initialSeed;
	}
	// Default Constructor
	public PersonalRNG()
	{
		
	}
	#endregion
	
	#region Properties
	// The random number itself
	private int LinearCongruentialInt
	{
		get
		{
			// a*Xi is done in long, since 43690 * 131070 and the default seed's product pass int's
			// range.
			Xi = (int)(((long)a*Xi + c)%m);
			// Debug to know when to put a new seed (at each play attempt)
			randomUsages++;
			// This resets to 0 after 200,000,000 draws, so it stays a positive count.
			if(randomUsages > 200000000)
			{
				randomUsages = 0;
			}
			
			return Xi;
		}
	}
	/// <summary>
	/// some other properties that can be calculated
	/// </summary>
	#region Other random properties from Unity's class
	// Replacement for random's insideUnitSphere 
	public Vector3 insideUnitSphere
	{
		get
		{
			// All three parts come from the same generator and are non-negative for a non-negative
			// seed, so for such seeds the direction always points into the all-positive octant.
			Vector3 planeLocation = new Vector3(LinearCongruentialInt, LinearCongruentialInt, LinearCongruentialInt);
			planeLocation.Normalize();
			
			return planeLocation*value;
		}	
	}
	// Unity's onUnitSphere
	public Vector3 onUnitSphere
	{
		get
		{
			Vector3 planeLocation = new Vector3(LinearCongruentialInt, LinearCongruentialInt, LinearCongruentialInt);
			planeLocation.Normalize();
			
			return planeLocation;
		}	
	}

	/// <summary>
	/// This seed can be get or set, when we do clicks/shots/gets hit in VR, we need to record that to test it later using the same seed 
	/// </summary>
	/// <value>
	/// The seed.
	/// </value>
	public int seed
	{
		get
		{
			return Xi;
		}
		
		set
		{
			Xi = value;
		}
	}
	// Same as other random generators, from  0 to 1
	public float value
	{
		get
		{
			
			int nextInt = Mathf.Abs(LinearCongruentialInt);
			
			return (float)nextInt/m;
		}
	

	}
	#endregion
	#endregion
	
	#region Methods
	public float Range(float min, float max)
	{
		return min + value*(max-min);
	}
	
	public int Range(int min, int max)
	{
		// The cast to int cuts toward zero, so max is only reached when value is exactly 1.
		return (int)(min + value*(max-min));
	}
	#endregion
}
