/*
 * A concrete persistent singleton type that closes the generic base over itself.
 */
using UnityEngine;

public class PersistentSingleton : PersistentSingleton<PersistentSingleton>
{
}
