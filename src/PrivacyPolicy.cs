/*
 * Panel of privacy-policy links that route through an age gate. Opening or closing the panel calls
 * AgeGate.Close, so no gate prompt stays up across panel changes.
 */
using UnityEngine;

public class PrivacyPolicy : MonoBehaviour
{
    public AgeGatePromptController AgeGate;

    public void Open()
    {
        this.gameObject.SetActive(true);
        AgeGate.Close();
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
        AgeGate.Close();
    }

    /// <summary>
    /// Each link button passes its mailto or web address to AgeGate.Open instead of opening it
    /// directly.
    /// </summary>
    public void OnEmailLocalyticsClick()
    {
        Debug.Log("EMAIL LOCALYTICS");
        AgeGate.Open("mailto:privacy@localytics.com");
    }
		
    public void OnEmailRalreliaClick()
    {
        Debug.Log("EMAIL RALRELIA");
        AgeGate.Open("mailto:registration@publisher.example");
    }
		
    public void OnFullPrivacyPolicyClick()
    {
        Debug.Log("VIEW FULL PRIVACY POLICY");
        AgeGate.Open("http://www.publisher.example/app_esrb_privacy");
    }
}
