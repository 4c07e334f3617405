using System.Collections.Generic;

/// <summary>
/// 出撃チームの一覧
/// </summary>
public class SortieDeckContainer
{
	public List<SortieDeck> sortie_decks = new List<SortieDeck>();

	public SortieDeck GetSortieDeck(int team_id)
	{
		return sortie_decks.Find(deck => deck.team_id == team_id);
	}

	public void SetMainDeck(int team_id)
	{
		foreach (SortieDeck deck in sortie_decks) {
			deck.main_flag = (deck.team_id == team_id) ? 1 : 0;
		}
	}
}
