/*
 * An empty component whose singleton behaviour comes from PersistentSingleton.
 */
using UnityEngine;

public class SingletonEpic : PersistentSingleton<SingletonEpic>
{

}
