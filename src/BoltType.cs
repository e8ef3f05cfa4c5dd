using UnityEngine;
using System.Collections;

/// <summary>
/// Which bolt MultiBoltManager makes when its pool is empty: the normal search bolt uses
/// boltParticleSystem and strikeParticle, the Neo salvo bolt the second pair.
/// </summary>
public enum BoltType
{
	SearchBoltNormal,
	NeoSalvoBolt
}
