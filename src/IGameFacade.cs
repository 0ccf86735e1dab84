/*
 * Declares the operations a story interpreter calls on the host game: text and menu display,
 * character and background images, save and load slots, fades, touch waits, link buttons and jumps
 * to an address.
 */
using UnityEngine;

public interface IGameFacade
{
	void ShowText(string text);
	void ShowMenu(string[] options);
	void ShowCharInPosition(string imgname, int x, int y);
	void HideChar();
	void SetBkg(string name);
	void SetCharName(string name);
	void SetTextColor(int color);
	void SetMenuStyle(string sprite, string selectedSprite, int transparency);
	void Save(int slot, string data);
	void Load(int slot);
	void ResetGame();
	bool FadeIn(int speed);
	bool FadeOut(int speed);
	void WaitTouch();
	void ClearAll();
	void ShowLinks();
	void HideLinks();
	void SetWrapByLetter(bool wrapByLetter);
	void ShowAds(bool showads);
	void systemCodeFinished();
	void GoToPoint(int addr);
	void Quit();
}
