/*
 * Defines the UI layer's shared types: enums for element states, coordinate spaces, window
 * transitions and message kinds, and interfaces that menus, menu effects and world-space UI
 * objects implement; nothing here runs on its own.
 */
using UnityEngine;
using System;

namespace WelbeVel.UI
{
	public enum State
	{
		None,
		Active,
		InActive,
		Selected,
		DisableAll
	}

	public enum CoordinateType
	{
		Local,
		World
	}

	public enum CurrentWindowType
	{
		Diasable,
		DiasableAll,
		Close,
		CloseAll,
		None
	}

	public enum MessageType
	{
		Default,
		Error,
		Warning,
		RateMe,
		Okay,
		ConfirmPurchase,
		YesNo,
		Custom1,
		Custom2,
		AchievementCompleted
	}

    /// <summary>
    /// Explicit values fix the integer behind each state, and an unassigned MenuState field
    /// defaults to Close.
    /// </summary>
    public enum MenuState
    {
        Close=0,
        Disable=1,
        Open=2
    }
    public interface IMenuOpen
    {
        void MenuOpen();
    }
    public interface IMenuDisable
    {
        void MenuDisable();
    }
    public interface IMenuClose
    {
        void MenuClose();
    }

    public interface IMenuEffect
    {
        void MenuOpen();
        void MenuDisable();
        void MenuClose();
        event Action<IMenuEffect> OnEffectFinish;
        bool WaitforEffectToFinish { get; }
    }

    public interface IWorldUIObject
    {
        GameObject UIPrefab { get; }
        Transform ObjTransform { get; }
    }

    public interface IWorldUITarget
    {
        Transform Target { set; get; }
    }

    public interface IMenuInfo
    {
        /// <summary>
        /// Write-only: implementers receive a MenuInfo, but callers cannot read it back through
        /// this interface.
        /// </summary>
        MenuInfo MenuInfo { set; }
    }
}
