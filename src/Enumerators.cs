/*
 * Shared enums and delegate types for the rest of the game; UnityEngine is imported only for the
 * Vector3 parameter of the distance delegate.
 */
using UnityEngine;

public enum HandType{
	TwoHand,
	LeftHand,
	RightHand,
	None
}

public enum AIState{
	Patrol,
	GoTo
}

public enum ChoiceType{
	Predominant,
	Probable
}

public enum GetorNo{
	Take,
	Put
}

public enum InvDo{
	None,
	Eat,
	Health,
	Force,
	Weapon,
	Bandage,
	Painkiller
}

public enum InvEvent{
	Use,
	Craft,
	Remove
}

public enum RadarThe{
	Item,
	Home
}

public enum RagdollState{
	Animated,
	Ragdolled
}

public enum RotationAxes{
	MouseXAndY,
	MouseX,
	MouseY
}

public enum SyncType{
	Lerp,
	Slerp,
	OnlySync
}

public enum WatsSync{
	All,
	Position,
	Rotation
}

public enum Where{
	OnServer,
	OnClient,
	Local
}

#region MyEnums
public delegate void distance(float dist, Vector3 pos, int id, int idx);

public delegate void DistCounted(float[] IDist);

public delegate void AllDist(int id);
#endregion
