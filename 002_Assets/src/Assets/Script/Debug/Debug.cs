/*
 * Mirrors the static logging methods of UnityEngine.Debug, each forwarding its arguments to the
 * Unity call only when IsEnable reports a debug build, so in other builds these calls do nothing.
 * isDebugBuild exposes the same flag to callers.
 */
using UnityEngine;
using System;

/// <summary>
/// リリースビルド時にログを表示しないようにするためのログユーティリティクラス
/// </summary>
public class Debug
{
		public static void Break()
		{
				if( IsEnable() ){
						UnityEngine.Debug.Break();
				}
		}

		/// <summary>
		/// Arguments are still evaluated by the caller even when nothing is logged.
		/// </summary>
		public static void Log(object message)
		{
				if( IsEnable() ){
						UnityEngine.Debug.Log(message);
				}
		}

		public static void Log(object message, UnityEngine.Object context)
		{
				if( IsEnable() ){
						UnityEngine.Debug.Log(message,context);
				}
		}

		public static void LogFormat(string format, params object[] args)
		{
				if( IsEnable() ){
						UnityEngine.Debug.LogFormat(format, args);
				}
		}

		public static void LogWarning(object message)
		{
				if( IsEnable() ){
						UnityEngine.Debug.LogWarning(message);
				}
		}

		public static void LogWarning(object message, UnityEngine.Object context)
		{
				if( IsEnable() ){
						UnityEngine.Debug.LogWarning(message,context);
				}
		}

		public static void LogError(object message)
		{
				if( IsEnable() ){
						UnityEngine.Debug.LogError(message);
				}
		}

		public static void LogError(object message, UnityEngine.Object context)
		{
				if( IsEnable() ){
						UnityEngine.Debug.LogError(message,context);
				}
		}

		public static bool isDebugBuild
		{
				get
				{
						return UnityEngine.Debug.isDebugBuild;
				}
		}

		private static bool IsEnable()
		{
				return UnityEngine.Debug.isDebugBuild;
		}
}
