using UnityEngine;
using System.Collections.Generic;

//
// DESCRIPTION AND NOTES:
//
// The purpose of this class is to handle control in
// games (or parts of games) that have a 2D structured
// layout and make use of colliders to represent structured
// items (e.g. buttons).
//
// The underlying idea is that a game having a 2d structure needs
// a certain level of connectedness, so to speak, between its distinct
// parts. This class uses the concept of colliders arranged in connected
// node structure akin to a linked-list. It uses a standard set of axis
// to relate one node with others; e.g. if one node were to know how to
// go up to a very specific node, then it would. Since this is
// counterintuitive and rigid, each node knows how to relate
// itself to a predefined set of axis and how to reconnect when
// any of the parent nodes have been ~deleted~. Each node also keeps
// track of when it gets selected or deselected and execute actions
// based on those events.

/// <summary>
/// Class that allows the handling of control in
/// games (or parts of games) that have a 2D structured
/// layout and make use of colliders to represent structured
/// items (e.g. buttons).
/// </summary>
public class ColliderNode
{
	// The collider this node contains
	private Collider iCollider;
	
	// The collider (other) nodes conected to this collider node
	// It's a 0 based array, meaning that the first 4 nodes are 
	// left controlled by the enum NodeDirections
	private ColliderNode[] iNeighbours;

	// A delegate that will get called when the node gets selected.
	// This will call the mind (given by default)
	private delNodeSelected onNodeSelected;

	// A delegate that will get called when the node gets de-selected.
	// This will call the mind (given by default)
	private delNodeUnselected onNodeUnselected;

	// This variable serves as a way to keep the initial scale
	// of the gameObject attached to the collider we are handling.
	private Vector3 initialScale;
	
	// This variable serves as a way to keep the initial scale
	// of the parent of the gameObject attached to the collider 
	// we are handling.
	private Vector3 initialParentScale;
	
	/// <summary>
	/// Every constructed node registers here so a raycast collider can be mapped back to its node;
	/// it keeps growing until ClearColliderNodesList is called.
	/// </summary>
	private static List<ColliderNode> colliderNodesInScene = new List<ColliderNode>();
	
	
	public ColliderNode(Collider theCollider)
	{
		// Keep our collider
		this.iCollider = theCollider;
		
		// Initialize iNeighbours array and set all
		// its positions to null.
		iNeighbours = new ColliderNode[6];
		
		// Six slots: the four cross directions plus UpUp and Right2 fallbacks, indexed by
		// NodeDirections.
		this.iNeighbours[(int)NodeDirections.Up] = null;
		this.iNeighbours[(int)NodeDirections.Down] = null;
		this.iNeighbours[(int)NodeDirections.Left] = null;
		this.iNeighbours[(int)NodeDirections.Right] = null;
		this.iNeighbours[(int)NodeDirections.UpUp] = null;
		this.iNeighbours[(int)NodeDirections.Right2] = null;
		
		// Set the default delegates for handling node selection
		// and de-selection.
		this.onNodeSelected = new delNodeSelected(GrowScale);
		// By default a node grows 20% when selected and returns to its captured scale when
		// deselected.
		this.onNodeUnselected = new delNodeUnselected(ResetScale);
		
		// Scale is captured once here, so growing and resetting never compound even after repeated
		// selection.
		initialScale = this.iCollider.transform.localScale;

		if(this.iCollider.transform.parent != null)
		{
			initialParentScale = this.iCollider.transform.parent.localScale;
		}
		else
		{
			// With no parent, Vector3.one is stored so the parent scale fields always hold a
			// value.
			initialParentScale = Vector3.one;
		}
		
		colliderNodesInScene.Add(this);
	}
	
	public Collider collider
	{
		get
		{
			return iCollider;
		}
	}

	/// <summary>
	/// Sets the delegate one would wishes to get called when the node/collider
	/// being handled by this class receives a selection event; e.g. being
	/// targeted by a ray fired from the camera at the moment a mouse is clicked.
	/// </summary>
	/// <param name='aDelegate'>
	/// The delegate to be called. Make sure it has the same signature as the first delegate
	/// on this class.
	/// </param>
	public void SetDelegateWhenSelectionOccurs(delNodeSelected aDelegate)
	{
		onNodeSelected = aDelegate;
	}

	/// <summary>
	/// Sets the delegate one would wishes to get called when the node/collider
	/// being handled by this class does not receives a hit by a ray fired from 
	/// the camera while a mouse is being clicked.
	/// </summary>
	/// <param name='aDelegate'>
	/// The delegate to be called. Make sure it has the same signature as the second delegate
	/// on this class.
	/// </param>
	public void SetDelegateWhenDeselectionOccurs(delNodeUnselected aDelegate)
	{
		onNodeUnselected = aDelegate;
	}
	
	// Below are the functions one can expect from a node. 
	// Every function (that takes whatever parameter) has
	// at least 1 version: just lay neighbours side by side
	// and another one with all children-declared-in-view
	// enlightened.

	/// <summary>
	/// Sets all neighbours of this node to be the same as
	/// another provided node. Useful when we wish to assume
	/// a resembling neighbourhood (be a doppelganger?).
	/// </summary>
	/// <param name='colliderNodeWithSameNeighbours'>
	/// Another ColliderNode.
	/// </param>
	public void SetNeighbours(ColliderNode colliderNodeWithSameNeighbours)
	{
		// Only the four cross directions are copied; UpUp and Right2 are left as they were.
		this.iNeighbours[(int)NodeDirections.Up]	= colliderNodeWithSameNeighbours.iNeighbours[(int)NodeDirections.Up];
		this.iNeighbours[(int)NodeDirections.Down]  = colliderNodeWithSameNeighbours.iNeighbours[(int)NodeDirections.Down];
		this.iNeighbours[(int)NodeDirections.Left]  = colliderNodeWithSameNeighbours.iNeighbours[(int)NodeDirections.Left];
		this.iNeighbours[(int)NodeDirections.Right] = colliderNodeWithSameNeighbours.iNeighbours[(int)NodeDirections.Right];
	}
	
	/// <summary>
	/// Sets all neighbours of this node branching from the
	/// center of the collider as to span a 2d cross shape.
	/// </summary>
	/// <param name='up'>
	/// The collider to be set as the upper neighbour of this node.
	/// </param>
	/// <param name='down'>
	/// The collider to be set as the lower neighbour of this node.
	/// </param>
	/// <param name='left'>
	/// The collider to be set as the left neighbour of this node.
	/// </param>
	/// <param name='right'>
	/// The collider to be set as the right neighbour of this node.
	/// </param>
	public void SetNeighbours(ColliderNode up, ColliderNode down, ColliderNode left, ColliderNode right)
	{
		this.iNeighbours[(int)NodeDirections.Up]	= up;
		this.iNeighbours[(int)NodeDirections.Down]  = down;
		this.iNeighbours[(int)NodeDirections.Left]  = left;
		this.iNeighbours[(int)NodeDirections.Right] = right;
	}
	
	public void SetNeighbours(ColliderNode up, ColliderNode up2, 
	                          ColliderNode down, ColliderNode left, 
	                          ColliderNode right) 
	{
		SetNeighbours(up, down, left, right);
		
		// up2 is written after the four-way overload, so it is never cleared by that call.
		this.iNeighbours[(int)NodeDirections.UpUp] = up2;
	}
	public void SetNeighbours(ColliderNode up, ColliderNode up2, 
	                          ColliderNode down, ColliderNode left, 
	                          ColliderNode right, ColliderNode right2) 
	{
		SetNeighbours(up, up2, down, left, right);
		this.iNeighbours[(int)NodeDirections.Right2] = right2;
	}
	
	
	/// <summary>
	/// Returns the wanted neighbour to the ColliderNode. It looks for the first
	/// active neighbour up to four levels away in a straight path. If none is
	/// found, the UpUp or Right2 neighbour is tried for the Up and Right
	/// directions; otherwise this collider node is returned.
	/// </summary>
	/// <returns>
	/// The neighbour ColliderNode.
	/// </returns>
	/// <param name='aDirection'>
	/// The wanted neighbour direction.
	/// For example, if Right is given, the ray would travel right
	/// in search of a neighbour ColliderNode.
	/// </param>
	public ColliderNode Neighbour(NodeDirections aDirection)
	{
		// Inactive neighbours are skipped by following the same direction, up to four steps;
		// beyond that the search gives up.
		if(this.iNeighbours[(int)aDirection] != null) {
			
			if(this.iNeighbours[(int)aDirection].collider.gameObject.active) {
				return this.iNeighbours[(int)aDirection];
			}
			else if(this.iNeighbours[(int)aDirection].iNeighbours[(int)aDirection] != null) {
				
				// Check if this neighboor is "active"
				if(this.iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].collider.gameObject.active) {
					return this.iNeighbours[(int)aDirection].iNeighbours[(int)aDirection];
				}
				else if(this.iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection] != null) {
					// Check if this neighboor is "active"
					if(this.iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].collider.gameObject.active) {
						return this.iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection];
					}
					else if(this.iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection] != null &&
					   this.iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].collider.gameObject.active) {
						return this.iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection].iNeighbours[(int)aDirection];
					}
				}
			}
		}
		
		// just a hack, but it works
		if(aDirection==NodeDirections.Up && 
			this.iNeighbours[(int)NodeDirections.UpUp] != null) 
		{
			if(this.iNeighbours[(int)NodeDirections.UpUp].collider.gameObject.active) {
				return this.iNeighbours[(int)NodeDirections.UpUp];
			}
		}
		
		/* just a second hack, but it works */
       if( aDirection==NodeDirections.Right && 
           this.iNeighbours[(int)NodeDirections.Right2] != null) 
       {
           if(this.iNeighbours[(int)NodeDirections.Right2].collider.gameObject.active) 
           {
               return this.iNeighbours[(int)NodeDirections.Right2];
           }
       }
		else 
		{ // default just returns itself; this has to be done because the ColliderNode is slowly taking place of ColliderNode<T>
			return this;
		}
		
		// Reached only for Right when Right2 is absent or inactive; the caller then stays on the
		// current node.
		return this; 
	}
	
	/// <summary>
	///	Puts the collidee on the desired color according 
	/// to its selection state. 
	/// </summary>
	/// <param name="isSelected">
	/// Whether or not the node this class holds has been selected.
	/// </param>		
	public void SetColorAccordingToSelectedStatus(bool isSelected)
	{
	}
	
	/// <summary>
	/// Grows the scale of the gameObject this
	/// node holds slightly.
	/// </summary>
	/// <param name='aCollider'>
	/// The deformee...errr... collider.
	/// </param>
	public void GrowScale(Collider aCollider)
	{
		// Always 1.2 times the initial scale, e.g. (1,1,1) becomes (1.2,1.2,1.2), not relative to
		// the current scale.
		aCollider.transform.localScale = initialScale*1.2f;
	}

	public void GrowScaleByLittle(Collider aCollider)
	{
		aCollider.transform.localScale = initialScale*1.1f;
	}
	
	/// <summary>
	/// Sets the scale to the one it originally had.
	/// </summary>
	/// <param name='aCollider'>
	/// The collider to deal with.
	/// </param>
	public void ResetScale(Collider aCollider)
	{
		aCollider.transform.localScale = initialScale;
	}

	/// <summary>
	/// Does nothing. This has been created for buttons whose menu item it doesn't
	/// make sense if it selected or not (i.e. a 'back' button). 
	/// It just serves as a placeholder; no magic here.
	/// </summary>
	/// <param name='aCollider'>
	/// A <see cref="Collider"/>
	/// </param>
	public void DoNothing(Collider aCollider)
	{
	}

	/// <summary>
	/// Grows the scale of this colliders parent. This is the parent of
	/// the will work best to enlarge a line-like collider/node.
	/// </summary>
	/// <param name='aCollider'>
	/// A <see cref="Collider"/>
	/// </param>
	public void GrowParentScale(Collider aCollider)
	{
		// Needs a parent; a parentless collider fails here even though its stored parent scale is
		// Vector3.one.
		aCollider.transform.parent.localScale = initialParentScale*1.2f;
	}
	
	/// <summary>
	/// Resets the scale of this'es parent.
	/// </summary>
	/// <param name='aCollider'>
	/// A <see cref="Collider"/>
	/// </param>
	public void ResetParentScale(Collider aCollider)
	{
		aCollider.transform.parent.localScale = initialParentScale;
	}
	
	

	/// <summary>
	/// Sets the current node collider to another by first calling
	/// the onNodeUnselected delegate of the current node and
	/// then calling the onNodeSelected delegate of the new node.
	/// </summary>
	/// <param name='aCurrentNode'>
	/// A <see cref="ColliderNode"/>
	/// </param>
	/// <param name='aNewNode'>
	/// A <see cref="ColliderNode"/>
	/// </param>
	public static void SetCurrentNodeColliderTo(ref ColliderNode aCurrentNode, ColliderNode aNewNode)
	{
		// The unselect is skipped when there is no current node, as on first selection.
		if(aCurrentNode != null)
		{
			aCurrentNode.onNodeUnselected(aCurrentNode.collider);
		}

		aCurrentNode = aNewNode;
		// aNewNode must not be null, since its delegate is called straight after assignment.
		aCurrentNode.onNodeSelected(aNewNode.collider);
	}
	
	/// <summary>
	/// Sets the current node collider to another by first calling
	/// the onNodeUnselected delegate of the current node and
	/// then calling the onNodeSelected delegate of the new node.
	/// This function allows one to pass any random collider as
	/// long as it has already been register as a collider node.
	/// </summary>
	/// <param name='currentColliderNode'>
	/// A <see cref="ColliderNode"/>
	/// </param>
	/// <param name='hitCollider'>
	/// A <see cref="Collider"/>
	/// </param>
	public static void SetCurrentNodeColliderTo(ref ColliderNode currentColliderNode, Collider hitCollider)
	{
		// A collider with no registered node leaves the current node and its scale unchanged.
		foreach(ColliderNode cn in colliderNodesInScene)
		{
			if(cn.collider == hitCollider)
			{
				SetCurrentNodeColliderTo(ref currentColliderNode, cn);
				break;
			}
		}
	}
	
	public static void ClearColliderNodesList()
	{
		// Nodes from an unloaded scene stay in the static list until this is called, and their
		// colliders would still be compared.
		colliderNodesInScene.Clear();
	}
}
