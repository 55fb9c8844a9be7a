/*
 * Collects what a progress restore needs: a name picked from two word lists through the rolladex,
 * a numeric ID and a restore code. The name preview is rebuilt from the rolladex picks plus the ID
 * text whenever a name is chosen or ID editing finishes. Confirm raises its event only when both
 * fields have text; otherwise it turns the empty fields' placeholders red, and Open sets them back
 * to white. Cancel clears everything before raising its event, and callers read the values through
 * the getters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class RestoreProgressPanel : MonoBehaviour
{
	public event Action OnRestoreProgressConfirm;
	public event Action OnRestoreProgressCancel;

	public FriendNameRolladex Rolladex;
	public InputField BeymasterIDInput;
	public InputField RestoreCodeInput;
	public Text FirstNameText;
	public Text SecondNameText;
	public Text GeneratedName;

	public void Init()
	{
		Rolladex.Init(NameGeneratorUtility.FirstNameList, NameGeneratorUtility.SecondNameList);
		BeymasterIDInput.placeholder.gameObject.SetActive(true);
		BeymasterIDInput.text = string.Empty;
		RestoreCodeInput.placeholder.gameObject.SetActive(true);
		RestoreCodeInput.text = string.Empty;
		Rolladex.Reset();
		FirstNameText.text = NameGeneratorUtility.GetFirstName(Rolladex.GetFirstName());
		SecondNameText.text = NameGeneratorUtility.GetSecondName(Rolladex.GetSecondName());
		// BeymasterIDInput.text was just cleared, so the preview holds only the two name parts.
		GeneratedName.text = FirstNameText.text + SecondNameText.text + BeymasterIDInput.text;
		gameObject.SetActive(true);
	}

	public void Open()
	{
		// The name handler is attached only between Open and Close.
		Rolladex.OnNameSelected += OnNameSelected;
		BeymasterIDInput.placeholder.color = Color.white;
		RestoreCodeInput.placeholder.color = Color.white;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		Rolladex.OnNameSelected -= OnNameSelected;
		gameObject.SetActive(false);
	}

	public void OnFirstNameClick()
	{
		Rolladex.Open(FriendNameRolladex.NameEditType.FirstName);
	}

	public void OnSecondNameClick()
	{
		Rolladex.Open(FriendNameRolladex.NameEditType.SecondName);
	}

	public void OnRestoreCodeInputText()
	{
		// Upper-cases the text as it is typed, so GetRestoreCode returns upper-case text.
		RestoreCodeInput.text = RestoreCodeInput.text.ToUpper();
	}

	public void OnBeymasterIDEditComplete()
	{		
		FirstNameText.text = NameGeneratorUtility.GetFirstName(Rolladex.GetFirstName());
		SecondNameText.text = NameGeneratorUtility.GetSecondName(Rolladex.GetSecondName());
		GeneratedName.text = FirstNameText.text + SecondNameText.text + BeymasterIDInput.text;
	}

	public void OnCancelClick()
	{
		BeymasterIDInput.placeholder.gameObject.SetActive(true);
		BeymasterIDInput.text = string.Empty;
		RestoreCodeInput.placeholder.gameObject.SetActive(true);
		RestoreCodeInput.text = string.Empty;
		Rolladex.Reset();
		FirstNameText.text = NameGeneratorUtility.GetFirstName(Rolladex.GetFirstName());
		SecondNameText.text = NameGeneratorUtility.GetSecondName(Rolladex.GetSecondName());
		GeneratedName.text = FirstNameText.text + SecondNameText.text + BeymasterIDInput.text;

		if (OnRestoreProgressCancel != null)
		{
			OnRestoreProgressCancel();
		}
	}

	public void OnConfirmClick()
	{
		bool confirm = true;
		// Both fields are checked even when the first is empty, so both placeholders can turn red
		// at once.
		if(BeymasterIDInput.text == string.Empty)
		{
			BeymasterIDInput.placeholder.color = Color.red;
			confirm = false;
		}
		if(RestoreCodeInput.text == string.Empty)
		{
			RestoreCodeInput.placeholder.color = Color.red;
			confirm = false;
		}
		if(confirm && OnRestoreProgressConfirm != null)
		{
			OnRestoreProgressConfirm();
		}
	}

	public int GetFirstName()
	{
		return Rolladex.GetFirstName();
	}

	public int GetSecondName()
	{
		return Rolladex.GetSecondName();
	}

	public int GetProfileID()
	{
		// Only text that OnConfirmClick has checked as non-empty should reach this; non-numeric
		// text makes int.Parse throw.
		return int.Parse(BeymasterIDInput.text);
	}

	public string GetRestoreCode()
	{
		return RestoreCodeInput.text;
	}

	private void OnNameSelected()
	{
		string first = NameGeneratorUtility.GetFirstName(Rolladex.GetFirstName());
		string second = NameGeneratorUtility.GetSecondName(Rolladex.GetSecondName());
		FirstNameText.text = first;
		SecondNameText.text = second;
		GeneratedName.text = first + second + BeymasterIDInput.text;
	}
}
