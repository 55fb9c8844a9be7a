/*
 * Toggles a training card between its completed and not-completed looks from saved progress for
 * one ability type, and forwards clicks as a Started event.
 */
using UnityEngine;
using System;


public class TrainingPanel : MonoBehaviour
{
    public GameObject completed;
    public GameObject notCompleted;
    public Ability.AbilityType type;

    public event EventHandler Started;

    /// <summary>
    /// Must be called to refresh the card; nothing here updates it when the save data changes.
    /// </summary>
    public void Init()
    {
        bool has_completed = PlayerSaveDataManager.Instance.HasCompletedTraining(type);
        completed.SetActive(has_completed);
        notCompleted.SetActive(!has_completed);
    }

    public void StartClicked()
    {
        // Raised whether or not the training is already completed.
        if( Started != null )
            Started( this, EventArgs.Empty ); 
    }

}
