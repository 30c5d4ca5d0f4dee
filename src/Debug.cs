/*
 * Replaces UnityEngine.Debug for this project's scripts. The class sits in the global namespace,
 * so an unqualified Debug call, such as Debug.Log in PauseButton, resolves here before the
 * UnityEngine import is consulted. As a result Log, LogError, LogWarning, LogException, Break,
 * DrawLine and DrawRay all do nothing, and only isDebugBuild still reports the engine's value.
 */
using UnityEngine;

/// <summary>
/// ログ出力を無効化するための Debug クラス
/// </summary>
public static class Debug
{
	public static void Break()
	{
	}

	public static void Log( object message )
	{
	}

	public static void Log( object message , Object context )
	{
	}

	public static void LogError( object message )
	{
	}

	public static void LogError( object message , Object context )
	{
	}

	public static void LogWarning( object message )
	{
	}

	public static void LogWarning( object message , Object context )
	{
	}

	public static void LogException( object message )
	{
	}

	public static void LogException( object message , Object context )
	{
	}

	// デバッグビルドかどうかは本来の値を返す
	public static bool isDebugBuild
	{
		// Fully qualified so that it reads the engine's flag instead of calling this property
		// again.
		get { return UnityEngine.Debug.isDebugBuild; }
	}

	public static void DrawLine( Vector3 start , Vector3 end )
	{
	}

	public static void DrawLine( Vector3 start , Vector3 end , Color color )
	{
	}

	public static void DrawLine( Vector3 start , Vector3 end , Color color , float duration )
	{
	}

	public static void DrawLine( Vector3 start , Vector3 end , Color color , float duration , bool depthTest )
	{
	}

	public static void DrawRay( Vector3 start , Vector3 dir )
	{
	}

	public static void DrawRay( Vector3 start , Vector3 dir , Color color )
	{
	}

	public static void DrawRay( Vector3 start , Vector3 dir , Color color , float duration )
	{
	}

	public static void DrawRay( Vector3 start , Vector3 dir , Color color , float duration , bool depthTest )
	{
	}
}
