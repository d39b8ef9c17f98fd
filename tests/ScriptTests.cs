/*
 * Checks CommonScript and LocalizationManager helpers without driving a race: text lookup per
 * system language with English fallback, stat values built from upgrade states, money formatting
 * and the owned-car count.
 */
using UnityEngine;
using Xunit;

public class ScriptTests {

	[Fact]
	public void TextsFollowTheSystemLanguageWithEnglishFallback () {
		// GetApplicationSystemLanguage reports the Application.systemLanguage set here.
		Application.systemLanguage = SystemLanguage.French;
		Assert.Equal(SystemLanguage.French, LocalizationManager.GetApplicationSystemLanguage());
		string[] languages = { "English", "German", "French", "Spanish", "Portuguese", "Italian", "Russian" };
		string[] loading = { "Loading...", "Laden...", "Chargement...", "Cargando...", "Carregando...", "Caricamento...", "Загрузка..." };
		for (int i = 0; i < languages.Length; i++) {
			LocalizationManager.i.init(languages[i]);
			Assert.Equal(loading[i], LocalizationManager.i.GetText("LOADING"));
		}
		// Slovak and Japanese fall back to the English texts, and an unknown key returns an empty
		// string.
		LocalizationManager.i.init("Slovak");
		Assert.Equal("PERFECT SHIFT", LocalizationManager.i.GetText("PERFECT_SHIFT"));
		LocalizationManager.i.init("Japanese");
		Assert.Equal("Hold the gas and keep the needle\nin the green zone", LocalizationManager.i.GetText("TUTORIAL_3"));
		Assert.Equal("", LocalizationManager.i.GetText("NO_SUCH_TEXT"));
	}

	[Fact]
	public void StatsCountOwnedLevelsUpToTheEquippedOneOrPreviewATarget () {
		Session.Boot();
		CommonScript common = CommonScript.i;
		CarSetup setup = common.garageScript.carSetup;
		CarData data = common.carData[0];
		// On a fresh car only the setup's base values count: 1200 weight and 300 power.
		Assert.Equal(1200f, common.GetStatValue(setup, data, STAT.WEIGHT));
		Assert.Equal(300f, common.GetStatValue(setup, data, STAT.POWER));
		data.upgrade[UPGRADE.ENGINE] = new[] { UPGRADE_STATE.OWNED, UPGRADE_STATE.EQUIPPED, UPGRADE_STATE.OWNED, UPGRADE_STATE.BUY, UPGRADE_STATE.LOCKED };
		data.upgrade[UPGRADE.NITRO][0] = UPGRADE_STATE.EQUIPPED;
		data.upgrade[UPGRADE.WEIGHT] = new[] { UPGRADE_STATE.OWNED, UPGRADE_STATE.EQUIPPED, UPGRADE_STATE.OWNED, UPGRADE_STATE.BUY, UPGRADE_STATE.LOCKED };
		data.upgrade[UPGRADE.TYRES][0] = UPGRADE_STATE.OWNED;
		data.upgrade[UPGRADE.GEARBOX][0] = UPGRADE_STATE.EQUIPPED;
		// Engine levels count up to the EQUIPPED one, and the OWNED level above it is ignored.
		// Index 1 equipped gives 2 × 6, and nitro level 0 equipped adds 3.
		Assert.Equal(300f + 2 * 6f + 3f, common.GetStatValue(setup, data, STAT.POWER), 3);
		// Passing an upgrade and level previews it as if equipped: engine level 3 counts 4 × 6,
		// and nitro level 2 counts 3 × 3.
		Assert.Equal(300f + 4 * 6f + 3f, common.GetStatValue(setup, data, STAT.POWER, UPGRADE.ENGINE, 3), 3);
		Assert.Equal(300f + 2 * 6f + 3 * 3f, common.GetStatValue(setup, data, STAT.POWER, UPGRADE.NITRO, 2), 3);
		// Weight drops 60 per counted level: 1200 − 2 × 60 = 1080, and previewing level 2 gives
		// 1020.
		Assert.Equal(1200f - 2 * 60f, common.GetStatValue(setup, data, STAT.WEIGHT), 3);
		Assert.Equal(1200f - 3 * 60f, common.GetStatValue(setup, data, STAT.WEIGHT, UPGRADE.WEIGHT, 2), 3);
		Assert.Equal(1.05f, common.GetStatValue(setup, data, STAT.GRIP), 3);
		Assert.Equal(0.28f, common.GetStatValue(setup, data, STAT.SHIFTING), 3);
	}

	[Fact]
	public void MoneyHasThousandsSeparatorsAndOwnedCarsAreCounted () {
		Session.Boot();
		CommonScript common = CommonScript.i;
		// GetMoneyString prefixes $ and groups thousands with commas, and 0 prints as $0.
		Assert.Equal("$0", common.GetMoneyString(0));
		Assert.Equal("$999", common.GetMoneyString(999));
		Assert.Equal("$1,000", common.GetMoneyString(1000));
		Assert.Equal("$1,234,567", common.GetMoneyString(1234567));
		// After the first boot only car 0 is owned, so the count starts at 1.
		Assert.Equal(1, common.GetOwnedCars());
		common.carData[5].owned = true;
		Assert.Equal(2, common.GetOwnedCars());
	}
}
