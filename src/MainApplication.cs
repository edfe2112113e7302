/*
 * Android application entry class: after the base MAUI startup it initializes Firebase with this
 * application, and builds the app through MauiProgram.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Firebase;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;

using System;


namespace SOLDETRO;

[Application]
public class MainApplication : MauiApplication
{
	/// <summary>
	/// Runtime constructor that wraps the native application handle.
	/// </summary>
	public MainApplication(IntPtr handle, JniHandleOwnership ownership)
		: base(handle, ownership)
	{
	}

	public override void OnCreate()
	{
		base.OnCreate();
		Firebase.FirebaseApp.InitializeApp(this);
	}

	protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
