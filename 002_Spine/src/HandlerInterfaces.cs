/*
 * Callback interfaces for screens and pages. Scene, popup and overlay handlers each add an enter
 * call that takes an untyped parameter and a matching leave call to the shared DoDataExchange.
 * IAnimationHandler returns IEnumerator so its animations can run as Unity coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IHandlerBase
{
    void DoDataExchange();
}

public interface IGameScene : IHandlerBase
{
    void OnEnterScene(object param);
    void OnLeaveScene();
}

public interface IPopupWnd : IHandlerBase
{
    void OnEnterPopup(object param);
    void OnLeavePopup();
}

public interface IUIOverlay : IHandlerBase
{
    void OnEnterUIOveray(object param);
    void OnLeaveUIOveray();
}

public interface IAnimationHandler
{
    IEnumerator CoShowAnimation();
    IEnumerator CoHideAnimation();
}

public interface IScrollPage
{
    void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
    void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
}

public interface IScrollLevel : IScrollPage
{
    /// <summary>
    /// As an out parameter, enable must be assigned by every implementation before it returns.
    /// </summary>
    void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable);
}
