using UnityEngine;

public class CBrush : CSprite {
	
	/// <summary>
	/// Border in E W N S.
	/// </summary>
	public const int TYPE_NEIGHBOR_0 = 0;
	
	/// <summary>
	/// Corner in NE SE SW NW.
	/// </summary>
	public const int TYPE_NEIGHBOR_1 = 1;
	
	/// <summary>
	/// Border in W N E; Opp has no selections.
	/// </summary>
	public const int TYPE_NEIGHBOR_2_0 = 2;
	
	/// <summary>
	/// Border in W N E; Adjacents have selections.
	/// </summary>
	public const int TYPE_NEIGHBOR_2_1 = 3;
	
	/// <summary>
	/// Border in W N E; Adjacent have no selections.
	/// </summary>
	public const int TYPE_NEIGHBOR_2_2 = 4;
	
	/// <summary>
	/// Border in E S W; Opp has no selections.
	/// </summary>
	public const int TYPE_NEIGHBOR_3_0 = 5;
	
	/// <summary>
	/// Border in E S W; Adjacent has selection.
	/// </summary>
	public const int TYPE_NEIGHBOR_3_1 = 6;
	
	/// <summary>
	/// Border in E S W; Adjacents have selections.
	/// </summary>
	public const int TYPE_NEIGHBOR_3_2 = 7;
	
	/// <summary>
	/// Corner in NE, SE, SW; Opp has no selections.
	/// </summary>
	public const int TYPE_NEIGHBOR_4_0 = 8;
	
	/// <summary>
	/// Corner in NE SE SW; Adjacent has selection.
	/// </summary>
	public const int TYPE_NEIGHBOR_4_1 = 9;
	
	/// <summary>
	/// Corner in NE SE SW; Adjacent has no selections.
	/// </summary>
	public const int TYPE_NEIGHBOR_4_2a = 10;
	
	/// <summary>
	/// Corner in NE SE SW; Adjacent is overloaded.
	/// </summary>
	public const int TYPE_NEIGHBOR_4_2b = 11;
	
	/// <summary>
	/// Corner in NE SE SW; Adjacent is overloaded and opp has no selections.
	/// </summary>
	public const int TYPE_NEIGHBOR_4_3 = 12;
	
	/// <summary>
	/// Inner all.
	/// </summary>
	public const int TYPE_NEIGHBOR_4_4 = 13;
	
	public const int TYPE_COUNT = 14;
	
	
	//--------------------------------------------------
	
	private static string[] s_spriteNames = new string[] {
			"Selection-0",
			"Selection-1",
			"Selection-2-0",
			"Selection-2-1",
			"Selection-2-2",
			"Selection-3-0",
			"Selection-3-1",
			"Selection-3-2",
			"Selection-4-0",
			"Selection-4-1",
			"Selection-4-2a",
			"Selection-4-2b",
			"Selection-4-3",
			"Selection-4-4"
	};
	private static Sprite[] s_sprites = new Sprite[TYPE_COUNT];

	public static void ResourcesFind() {
		CGameManager l_manager = TManagerSingleton<CGameManager>.Get();
		CAtlas atlas = l_manager.AtlasGet();
		for (int i = 0; i < TYPE_COUNT; i++) {
			s_sprites[i] = atlas.SpriteFind(s_spriteNames[i]);
		}
	}
	
	//--------------------------------------------------
	
	private CBlock m_block;
	
	private int m_color;
	
	//--------------------------------------------------

	public void Select(CBlock a_block, int a_color, Vector3 a_position) {
		m_block = a_block;
		m_color = a_color;
		transform.position = a_position;
		Activate();
	}
	
	public void SpriteRefresh() {
		// Variant
		int l_type = TYPE_NEIGHBOR_4_4;
		// Rotation
		int l_rotate = 0;
		// Flip x
		bool l_flip = false;
		
		// Grid Cell
		int l_col = -1, l_row = -1;
		CGrid l_grid = TSingleton<CGrid>.Get();
		if (l_grid.CellFind(m_block, out l_col, out l_row)) {
			int neighbor = 0, neighborRotation = 0;
			int l_analysis = l_grid.CellNeighborSelectionAnalyse(l_col, l_row, out neighbor, out neighborRotation);
			if (l_analysis == 0) {
				l_type = CBrush.TYPE_NEIGHBOR_0;
			} else if (l_analysis == 1) {
				l_type = CBrush.TYPE_NEIGHBOR_1;
				l_rotate = neighborRotation * CMath.ANGLE_90;
			} else if (l_analysis == 2) {
				if (neighbor == 5
					|| neighbor == 10) {
					l_type = CBrush.TYPE_NEIGHBOR_2_0;
					l_rotate = neighborRotation * CMath.ANGLE_90;
				} else {
					bool adjSelection = false;
					if (neighbor == 6) {
						l_rotate = CMath.ANGLE_90;
						// Selection Check
						adjSelection = l_grid.CellSelectedIs(l_col - 1, l_row + 1);
					} else if (neighbor == 12) {
						l_rotate = CMath.ANGLE_180;
						// Selection Check
						adjSelection = l_grid.CellSelectedIs(l_col - 1, l_row - 1);
					} else if (neighbor == 9) {
						l_rotate = CMath.ANGLE_270;
						// Selection Check
						adjSelection = l_grid.CellSelectedIs(l_col + 1, l_row - 1);
					} else {
						l_rotate = CMath.ANGLE_0;
						// Selection Check
						adjSelection = l_grid.CellSelectedIs(l_col + 1, l_row + 1);
					}
					if (adjSelection) {
						l_type = CBrush.TYPE_NEIGHBOR_2_2;
					} else {
						l_type = CBrush.TYPE_NEIGHBOR_2_1;
					}
				}
			} else if (l_analysis == 3) {
				bool adjSelection0 = false, adjSelection1 = false;
				if (neighbor == 14) {
					l_rotate = CMath.ANGLE_90;
					// Selection Check
					adjSelection0 = l_grid.CellSelectedIs(l_col - 1, l_row - 1);
					adjSelection1 = l_grid.CellSelectedIs(l_col - 1, l_row + 1);
				} else if (neighbor == 13) {
					l_rotate = CMath.ANGLE_180;
					// Selection Check
					adjSelection0 = l_grid.CellSelectedIs(l_col + 1, l_row - 1);
					adjSelection1 = l_grid.CellSelectedIs(l_col - 1, l_row - 1);
				} else if (neighbor == 11) {
					l_rotate = CMath.ANGLE_270;
					// Selection Check
					adjSelection0 = l_grid.CellSelectedIs(l_col + 1, l_row + 1);
					adjSelection1 = l_grid.CellSelectedIs(l_col + 1, l_row - 1);
				} else {
					l_rotate = CMath.ANGLE_0;
					// Selection Check
					adjSelection0 = l_grid.CellSelectedIs(l_col - 1, l_row + 1);
					adjSelection1 = l_grid.CellSelectedIs(l_col + 1, l_row + 1);
				}
				if (adjSelection0 && adjSelection1) {
					l_type = CBrush.TYPE_NEIGHBOR_3_2;
				}
				else if (adjSelection1) {
					l_type = CBrush.TYPE_NEIGHBOR_3_1;
				}
				else if (adjSelection0) {
					l_type = CBrush.TYPE_NEIGHBOR_3_1; l_flip = true;
				} else {
					l_type = CBrush.TYPE_NEIGHBOR_3_0;
				}
			} else if (l_analysis == 4) {
				// Corner Analysis w/ Corner adjacent selections
				int cornerAdjNeighbor = 0, cornerAdjNeighborRotation = 0;
				int l_analysisCorner = l_grid.CellNeighborCornerSelectionAnalyse(l_col, l_row, out cornerAdjNeighbor, out cornerAdjNeighborRotation);
				if (l_analysisCorner == 0) {
					l_type = CBrush.TYPE_NEIGHBOR_4_0;
				} else if (l_analysisCorner == 1) {
					l_type = CBrush.TYPE_NEIGHBOR_4_1;
					l_rotate = cornerAdjNeighborRotation * CMath.ANGLE_90;
				} else if (l_analysisCorner == 2) {
					if (cornerAdjNeighbor == 5
						|| cornerAdjNeighbor == 10) {
						l_type = CBrush.TYPE_NEIGHBOR_4_2b;
						l_rotate = cornerAdjNeighborRotation * CMath.ANGLE_90;
					} else {
						l_type = CBrush.TYPE_NEIGHBOR_4_2a;
						if (cornerAdjNeighbor == 6) {
							l_rotate = CMath.ANGLE_90;
						} else if (cornerAdjNeighbor == 12) {
							l_rotate = CMath.ANGLE_180;
						} else if (cornerAdjNeighbor == 9) {
							l_rotate = CMath.ANGLE_270;
						}
					}
				} else if (l_analysisCorner == 3) {
					l_type = CBrush.TYPE_NEIGHBOR_4_3;
					if (cornerAdjNeighbor == 14) {
						l_rotate = CMath.ANGLE_90;
					} else if (cornerAdjNeighbor == 13) {
						l_rotate = CMath.ANGLE_180;
					} else if (cornerAdjNeighbor == 11) {
						l_rotate = CMath.ANGLE_270;
					}
				} else {
					l_type = CBrush.TYPE_NEIGHBOR_4_4;
				}
			}
		}
		m_spriteRenderer.sprite = s_sprites[l_type];
		m_spriteRenderer.color = CBlock.SpriteColorGet(m_color);
		m_transform.eulerAngles = Vector3.forward * l_rotate;
		if (l_flip) {
			m_transform.localScale = Vector3.left + Vector3.up + Vector3.forward;
		} else {
			m_transform.localScale = Vector3.one;
		}
	}
	
	//--------------------------------------------------
	
	protected override void Awake() {
		// Parent
		base.Awake();
		// Core
		m_spriteRenderer.sortingLayerName = "Sprites";
		m_spriteRenderer.sortingOrder = (int)DSprite.EOrder.BRUSH;
	}
	
}
