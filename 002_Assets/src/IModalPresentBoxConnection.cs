/*
 * Four callbacks: count values with their maxima for presents and history, then
 * ModalPresentBox.PresentInfo lists for presents, received results and history.
 */
using System.Collections.Generic;
using UnityEngine;

//プレゼントボックスモーダルへの通信系のコールバックを通知する
public interface IModalPresentBoxConnection
{
    void	Callback_RequestGetPresentCount( int present_count, int history_count, int present_max_count, int history_max_count );
    void	Callback_RequestGetPresentData( List<ModalPresentBox.PresentInfo> list_present );
    void	Callback_RequestReceivePresent( List<ModalPresentBox.PresentInfo> list_result );
    void	Callback_RequestGetHistoryData( List<ModalPresentBox.PresentInfo> list_history );
}
