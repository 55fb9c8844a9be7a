/*
 * Shows an alias string in upper case on a panel that can be opened with a fade, refreshed with a
 * shorter fade, or hidden, and records in _isOpen whether Open or Close ran last.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AliasNamePanel : MonoBehaviour
{
    public Text aliasText;
    public bool _isOpen;
        
    public void UpdateContent ( string aliasName, 
                                bool refresh )
    {
        // The comparison ignores case, so passing "bob" while the label shows "BOB" returns early
        // and skips the refresh.
        if ( aliasText.text.ToLower () == aliasName.ToLower () )                        return;
           
        aliasText.text = aliasName.ToUpper ();
        
        if ( refresh )  Refresh         ();
    }
    
    public void Open ()
    {
        gameObject.SetActive ( true );
        
        gameObject.AnimateAlphaTo ( 1, 0.5f, EaseMode.Out, EaseType.Exponential, 0, 0.75f );                             
        
        _isOpen = true;
    }
    
    private void Refresh ()
    {
        gameObject.SetActive ( true );
        
        gameObject.AnimateAlphaTo ( 1, 0.35f, EaseMode.Out, EaseType.Exponential, 0, 0 );
    }
    
    public void Close ()
    {
        gameObject.SetActive ( false );
        
        _isOpen = false;
    }    
}
