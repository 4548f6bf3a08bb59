/*
 * Runs the settings menu: quality changes are saved and applied immediately, and the music and
 * sound toggles are saved at once, while a language choice stays local until the screen closes.
 * Closing returns to the pause screen and, only if the language changed, reloads the text and the
 * level.
 */
using UnityEngine;

public class SettingsScreen : MonoBehaviour {
	
	public GameObject pauseScreen;
	public GameObject confirmResetScreen;
	
	private SoundController soundController;
	private SettingsController settingsController;

	private UILabel qualityLabel;
	private UILabel langLabel;
	private UILabel musicLabel;
	private UILabel sfxLabel;

	/// <summary>
	/// Language being chosen; it is copied from Account whenever the screen is enabled and written
	/// back only by ApplyLanguage.
	/// </summary>
	private I18n.Language language;
	
	void Awake ()
	{
		this.soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();
		this.settingsController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SettingsController>();

		this.qualityLabel = GameObject.Find("qualityLabel").GetComponent<UILabel>();
		this.langLabel = GameObject.Find("langLabel").GetComponent<UILabel>();
		this.musicLabel = GameObject.Find("musicLabel").GetComponent<UILabel>();
		this.sfxLabel = GameObject.Find("sfxLabel").GetComponent<UILabel>();

		// This also applies the current quality and saves the account, through UpdateQualityLabel.
		this.UpdateQualityLabel();
		this.UpdateLangLabel();
		this.UpdateMusicSfxButtons();
	}

	/// <summary>
	/// Re-reading Account on each enable discards a choice left unapplied by leaving through the
	/// reset screen.
	/// </summary>
	private void OnEnable()
	{
		// Update UI
		this.language = Account.Language;
		this.UpdateLangLabel();
	}
	
	private void OnCloseButton()
	{
		this.soundController.PlayButtonClick();

		this.gameObject.SetActive(false);
		this.pauseScreen.SetActive(true);
		
		// Applying happens after returning to the pause screen; a changed language then reloads
		// the level.
		this.ApplyLanguage();
	}

	private void OnQualityLeft() {
		this.soundController.PlayButtonClick();

        // Steps down through the three quality values with wrap-around, so 0 goes to 2.
        this.settingsController.Quality = (SettingsController.GraphicQuality) (((int)this.settingsController.Quality - 1 < 0 ? 2 : (int)this.settingsController.Quality - 1));
		this.UpdateQualityLabel();
	}
	
	private void OnQualityRight() {
		this.soundController.PlayButtonClick();

		// Steps up with wrap-around, so 2 goes back to 0.
		this.settingsController.Quality = (SettingsController.GraphicQuality) (((int)this.settingsController.Quality + 1 > 2 ? 0 : (int)this.settingsController.Quality + 1)); 
		this.UpdateQualityLabel();
	}

	private void UpdateQualityLabel()
	{
		// Every quality change, and Awake, saves the account and reapplies graphics quality and
		// camera clipping, not just the label.
		Account.Save();

		this.settingsController.ApplyGraphicQuality();
		this.settingsController.ApplyCameraClip(); 

		switch (this.settingsController.Quality) {
		case SettingsController.GraphicQuality.low:
			this.qualityLabel.text = I18n.GetString("ui.settings.low");
			break;
		case SettingsController.GraphicQuality.medium:
			this.qualityLabel.text = I18n.GetString("ui.settings.medium");
			break;
		case SettingsController.GraphicQuality.best:
			this.qualityLabel.text = I18n.GetString("ui.settings.high");
			break;
		// A value outside the three cases leaves the label unchanged.
		default:
			break;
		}
	}
	
	private void OnResetMissions()
	{
		this.soundController.PlayButtonClick();

		this.gameObject.SetActive(false);
		this.confirmResetScreen.SetActive(true);
	}
	
	private void OnLangLeft()
	{
		this.soundController.PlayButtonClick();

		// Only two languages are cycled: 0 wraps to 1 here, and 1 wraps to 0 in OnLangRight.
		this.language = (I18n.Language)((int)this.language - 1 < 0 ? 1 : (int)this.language - 1);
		this.UpdateLangLabel();
	}
	
	private void OnLangRight()
	{
		this.soundController.PlayButtonClick();

		this.language = (I18n.Language)((int)this.language + 1 > 1 ? 0 : (int)this.language + 1);
		this.UpdateLangLabel();		
	}
	
	private void UpdateLangLabel()
	{
		switch (this.language) {
			case I18n.Language.eng:
				this.langLabel.text = I18n.GetString("ui.lang.eng");
				break;
			case I18n.Language.rus:
				this.langLabel.text = I18n.GetString("ui.lang.rus");
				break;
			default:
				break;
		}
	}

	private void ApplyLanguage()
	{
		// Saving, reloading the text and reloading the level happen only when the choice differs,
		// so closing without a change does none of this.
		if (Account.Language != this.language) {
			Account.Language = this.language;
			Account.Save();
			I18n.LoadText();
            Utils.ReloadLevel();
		}
	}
	
	private void OnMusicButton()
	{
		// Toggles are saved immediately; this only refreshes the labels and does not change
		// playback directly.
		Account.IsMusicEnabled = !Account.IsMusicEnabled;
		Account.Save();
		
		this.UpdateMusicSfxButtons();
	}
	
	private void OnSFXButton()
	{
		Account.IsSfxEnabled = !Account.IsSfxEnabled;
		Account.Save();
		
		this.UpdateMusicSfxButtons();
	}
	
	private void UpdateMusicSfxButtons()
	{
		this.musicLabel.text = Account.IsMusicEnabled ? I18n.GetString("ui.settings.music-on") : I18n.GetString("ui.settings.music-off");
		this.sfxLabel.text = Account.IsSfxEnabled ? I18n.GetString("ui.settings.sfx-on") : I18n.GetString("ui.settings.sfx-off");
	}
}
