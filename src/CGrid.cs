using UnityEngine;

/// @class CGrid
/// Spawn, move and destroy game blocks.
public class CGrid:TSingleton<CGrid> {
  /// @enum ETutorialStep	Define the player's tutorial step
  private enum ETutorialStep {
    CHAIN_FIRST =0,
    CHAIN_SECOND,
    CHAIN_THIRD,
    CHAIN_FOURTH_NO_MASK,
    CHAIN_FIFTH_NO_MASK,
    CHAIN_SIXT_NO_MASK,
    COUNT,
  }

#region Constants
//===============================================================================

/// @var FLAG_NONE
/// The grid does nothing.
private const int					FLAG_NONE				= 0;

/// @var FLAG_FALLING
/// The grid wait for the falling blocks to anchor to move on.
private const int					FLAG_FALLING			= 1 << 0; // 0000 0000 0001

/// @var FLAG_RELOCATING
/// The grid wait for the relocated blocks to anchor to move on.
private const int					FLAG_RELOCATING			= 1 << 1; // 0000 0000 0010

/// @var FLAG_RECOLORING
/// The grid wait for the current colors to vanish before refreshing color.
private const int					FLAG_RECOLORING			= 1 << 2; // 0000 0000 0100

/// @var FLAG_TERMINATING
/// The grid wait for the terminated blocks.
private const int					FLAG_TERMINATING		= 1 << 3; // 0000 0000 1000

/// @var FLAG_CONTINUING
/// The grid wait for the cotinued blocks.
private const int					FLAG_CONTINUING			= 1 << 4; // 0000 0001 0000

/// @var TOUCH_STEP
/// Finer path for better detection of the pointed cells.
private const float					TOUCH_STEP				= 0.5f;

/// @var COL_COUNT
/// The number of grid columns.
public	const int					COL_COUNT				= 7;
/// @var COL_COUNT_HALF
public	const float					COL_COUNT_HALF			= COL_COUNT * 0.5f;

/// @var ROW_COUNT
/// The number of grid rows.
public	const int					ROW_COUNT				= 7;
/// @var ROW_COUNT_HALF
public	const float					ROW_COUNT_HALF			= ROW_COUNT * 0.5f;

/// @var BLOCK_COUNT_MAX
/// The maximum number of block.
private const int					BLOCK_COUNT_MAX			= COL_COUNT * ROW_COUNT * 2;

/// @var EXPLOSION_COUNT_MAX
/// The maximum number of specilal block explosion.
private const int					EXPLOSION_COUNT_MAX		= 7 * ROW_COUNT;

/// @var CELLS_LENGTH_MIN
/// The minimal chain length to use the grid.
public	const int					CELLS_LENGTH_MIN		= 5;

/// @var CELLS_LENGTH_LONG
/// The minimal chain length to award a bonus.
public	const int					CELLS_LENGTH_LONG		= 7;

/// @var CELL_SELECTION_TOLERANCE
/// Maximum destination distance when selecting beyond the grid.
private const float					CELL_SELECTION_TOLERANCE_OUT	= 0.5f;

/// @var CELL_SELECTION_TOLERANCE
/// Maximum destination distance to go on a selected neighbour.
private const float					CELL_SELECTION_TOLERANCE	= 1.0f;

/// @var COMBO_SHOW_DURATION
/// Minimal time the combos must not update, allowing players to follow.
public	const float					COMBO_SHOW_DURATION		= 0.29999998f;

/// @var TEXT_POINT_COUNT_MAX
/// The maximum number of point text.
private const int					TEXT_POINT_COUNT_MAX	= 10;

/// @var SCORE_MULTIPLIER_LONG_CHAIN
/// Score are multipliated when the player perfoms a long chain.
private const int					SCORE_MULTIPLIER_LONG_CHAIN = 3;

/// @var SCORE_MULTIPLIER_LONGEST_CHAIN
/// Score are multipliated when the player perfoms the longest chain.
private const int					SCORE_MULTIPLIER_LONGEST_CHAIN = 5;

/// @var SCORE_NICE
private const int					SCORE_NICE				= 50;

/// @var SCORE_GREAT
private const int					SCORE_GREAT				= 75;

/// @var SCORE_AWESOME
private const int					SCORE_AWESOME			= 100;

/// @var CHAIN_COUNT_NICE
private const int					CHAIN_COUNT_NICE		= 1;

/// @var CHAIN_COUNT_GREAT
private const int					CHAIN_COUNT_GREAT		= 2;

/// @var CHAIN_COUNT_AWESOME
private const int					CHAIN_COUNT_AWESOME		= 3;

/// @var HINT_DELAY
private const float					HINT_DELAY				= 10.0f;

/// @var HINT_DELAY_TUTORIAL
private const float					HINT_DELAY_TUTORIAL		= 3.0f;

/// @var KEY_BLOCK_COLOR
private const string				KEY_BLOCK_COLOR			= "C";

/// @var KEY_BLOCK_TYPE
private const string				KEY_BLOCK_TYPE			= "T";

// Color indices
private const int					B						= 0;
private const int					G						= 1;
private const int					Y						= 2;
private const int					O						= 3;
private const int					R						= 4;
private const int					V						= 5;

// Block types
private const int					TYPE_NONE				= 0;
private const int					TYPE_HORIZONTAL			= 1;
private const int					TYPE_VERTICAL			= 2;
private const int					TYPE_SQUARE				= 3;
private const int					TYPE_CROSS				= 4;

#endregion
#region Members
//===============================================================================

/// @var m_game
/// Game manager.
private	CGameManager				m_game;

/// @var m_mode
/// Game mode.
private AMode						m_mode				= null;

/// @var m_tutorial
private bool						m_tutorial			= false;
private ETutorialStep				m_tutorialStep		= ETutorialStep.CHAIN_FIRST;
private readonly int[,] TUTORIAL_GRID = {
  { O, G, B, Y, R, V, G },
  { B, Y, O, R, G, B, R },
  { O, B, V, B, Y, O, R },
  { Y, G, O, B, V, G, B },
  { G, O, B, G, R, O, Y },
  { O, V, G, V, Y, G, B },
  { G, R, O, G, V, G, Y },
};
private bool						m_tutorialInputLocked	= false;

/// @var m_mask
/// The grid bakground mask.
	private CSprite				m_mask;

/// @var m_flag
/// The grid current state.
private	int							m_flag				= FLAG_NONE;

// Block management
//-------------------------------------------------------------------------------

/// @var m_cells
/// The grid cells.
private CBlock[][]					m_cells;

/// @var m_bottomLeft
/// The world position of the grid bottom left cell.
private	Vector3						m_bottomLeft		= Vector3.zero;

/// @var m_blocks
/// The block pool.
private TPool<CBlock>				m_blocks			= new TPool<CBlock>();

// Message management
//-------------------------------------------------------------------------------

/// @var m_message
/// The message which may appeared.
private	CMessage					m_message			= null;

/// @var m_messageNextType
private	CMessage.EType				m_messageNextType	= CMessage.EType.NONE;

/// @var m_messageNextImmediate
private	bool						m_messageNextImmediate = false;

// Selection management
//-------------------------------------------------------------------------------

/// @var m_blockSelected
/// First selected block in the actual colorchain
private	CBlock						m_blockSelected		= null;

/// @var m_selectionCount
/// Number of selected blocks.
private int							m_selectionCount	= 0;

/// @var m_selectionColorFlag
/// Keep track of the actually possible colors for the selection.
private int							m_selectionColorFlag = CBlock.COLOR_FLAG_ALL;

/// @var m_selectionAllowed
/// Whether the selection is allowed.
private bool						m_selectionAllowed	= false;

/// @var m_comboCount
/// Max length of the combo.
private	int							m_comboCount		= 0;

/// @var m_cellsPlayableMaxLength
/// The longest playable chain.
private	int							m_cellsPlayableMaxLength = 0;

/// @var m_cellsPlayableMaxColorFlag
/// The color for the playable chain.
private	int							m_cellsPlayableMaxColorFlag = 0;

/// @var m_cellsPlayableMaxCol
/// The column for the playable longest chain.
private	int							m_cellsPlayableMaxCol = -1;

/// @var m_cellsPlayableMaxRow
/// The row for the playable longest chain.
private	int							m_cellsPlayableMaxRow = -1;

/// @var m_cellsPlayableAverageLength
/// An average playable chain for the hint.
private	int							m_cellsPlayableAverageLength = 0;

/// @var m_cellsPlayableAverageColorFlag
/// The color for the playable chain.
private	int							m_cellsPlayableAverageColorFlag = 0;

/// @var m_cellsPlayableAverageCol
/// The column for the playable average length chain.
private	int							m_cellsPlayableAverageCol = -1;

/// @var m_cellsPlayableAverageRow
/// The row for the playable average length chain.
private	int							m_cellsPlayableAverageRow = -1;

/// @var m_hintHighlightNeeded
/// Tell wether player need to get a hint.
private	bool						m_hintHighlightNeeded = false;

/// @var m_hintTimer
private	CTimer						m_hintTimer			= new CTimer();

// Points management
//-------------------------------------------------------------------------------

/// @var m_points
/// The points pool.
private	TPool<CPoints>				m_points			= new TPool<CPoints>();

/// @var m_pointsOrder
private	int							m_pointsOrder		= 0;

 // Explosion management
//-------------------------------------------------------------------------------

/// @var m_explosions
/// The special block explosion pool.
private TPool<CExplosion>			m_explosions		= new TPool<CExplosion>();

/// @var SCORES
/// Blocks points depend on there color.
private readonly int[]				SCORES				= {
	1, // B.strwberry
	3, // G.reenBean
	3, // Y.ellowFig
	3, // O.rangePlum
	5, // R.aspBerry
	0, // V.iperPodAt
};

/// @var SCORES_SPECIAL
/// Special blocks points depend on there type.
private readonly int[]				SCORES_SPECIAL		= {
	1,  // NONE
	10, // HORIZONTAL
	10, // VERTICAL
	10, // SQUARE
	15, // CROSS
	0,
};

#endregion
////////////////////////////////////////////////////////////////////////////////

#region Public accessor
//===============================================================================

/// @fn StorageSerialize(void)
/// Save the grid state.
public void StorageSerialize() {
	if (null != m_cells) {
		for (int i = 0; i < CGrid.COL_COUNT; ++i) {
			for (int j = 0; j < CGrid.ROW_COUNT; ++j) {
				string suffix = i.ToString() + System.String.Empty + j.ToString();
				
				string keyColor = KEY_BLOCK_COLOR + suffix;
				string keyType = KEY_BLOCK_TYPE + suffix;

				CBlock block = m_cells[i][j];
				if (null != block) {
					CGameStorage.Set(keyColor, block.ColorGet());
					CGameStorage.Set(keyType, block.TypeGet());
				} else {
					CGameStorage.Set(keyColor, -1);
					CGameStorage.Set(keyType, -1);
				}
			}
		}
	}
}
#endregion
////////////////////////////////////////////////////////////////////////////////

#region Public accessor
//===============================================================================

/// @fn BottomLeftGet(void)
/// @return The bottom left cell position.
public Vector3 BottomLeftGet() {
  return m_bottomLeft;
}

/// @fn BlockSelectedGet(void)
/// @return The first selected block.
public CBlock BlockSelectedGet() {
  return m_blockSelected;
}

/// @fn SelectionColorFlagGet(void)
/// @return The remaining possible colors of the selection.
public int SelectionColorFlagGet() {
  return m_selectionColorFlag;
}

#endregion
////////////////////////////////////////////////////////////////////////////////

#region Unity interface
//===============================================================================

/// @fn Awake(void)
/// Called at application start.
protected override void Awake() {
	// Allow singleton
	base.Awake();

	// Application is starting: load resources
	CBlock.ResourcesFind();
	CBrush.ResourcesFind();
	CExplosion.ResourcesFind();
	CMessage.ResourcesFind();
	CPointsDigit.ResourcesFind();

	// Cache some stuffs...
	m_transform = transform;
	m_game = TManagerSingleton<CGameManager>.Get();
	m_mode = m_game.ModeGet();

	m_tutorial = CApplication.TutorialCheck();
	if (m_tutorial) {
    m_tutorialStep = CGrid.ETutorialStep.CHAIN_FIRST;
    Random.seed = 2;
	}

	// Bottom left position of the very first cell
	m_bottomLeft = m_transform.position;
	m_bottomLeft.x -= COL_COUNT / 2;
	m_bottomLeft.y -= ROW_COUNT / 2;

	// Grid background mask
	Vector3 maskPosition = m_transform.position;
	maskPosition.y += ROW_COUNT / 2 + 1;

	m_mask = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_transform, maskPosition);
	m_mask.SpriteSet(m_game.AtlasGet(), "GameBkgMask");
	m_mask.OrderSet((int)DSprite.EOrder.GRID_MASK);

	// Block pool
	m_blocks.Allocate(m_game.m_spritePrefab,
		m_transform, m_transform.position, BLOCK_COUNT_MAX);

	// Block explosion pool
	m_explosions.Allocate(m_game.m_objectPrefab,
		m_transform, m_transform.position, EXPLOSION_COUNT_MAX);

	// Reset all cells
	m_cells = new CBlock[COL_COUNT][];
	for (int col = 0; col < COL_COUNT; ++col) {
		m_cells[col] = new CBlock[ROW_COUNT];
		for (int row = 0; row < ROW_COUNT; ++row) {
			m_cells[col][row] = null;
		}
	}

	// Points pool
	m_points.Allocate(m_game.m_spritePrefab,
		m_transform, m_transform.position, TEXT_POINT_COUNT_MAX);

	// Instantiate messages prefabs
	m_message = AManager.Instantiate<CMessage>(m_game.m_spritePrefab, m_transform, m_transform.position);
	m_message.OrderSet((int)DSprite.EOrder.MESSAGE);
	m_message.Deactivate();

	// No RECOLORING at the beginning
	m_flag = FLAG_NONE;

	// Fill the grid with random blocks
	CellsPrefill();
	Fall();
}

/// @fn Update(void)
/// Equivalent Unity3D interface called at each frame.
private void Update() {
	// Wait for important popups to close
	if (TManagerSingleton<CMenuManager>.Get().PopupOpenedIs()) {
		return;
	}

	// Touch management
	CTouchManager touches = TSingleton<CTouchManager>.Get();
	bool touched = touches.TouchedIs();
	
	// Allow a new input selection
	if (!touched) {
		m_selectionAllowed = true;
	}

	// Selecting cells when touched
	if (!m_mode.MeterEndedIs() && touched
    && (!m_tutorial
      || !m_tutorialInputLocked)
  ) {
      if (m_selectionAllowed) {
        // Compute distance for potential extra points
        Vector2 positionOld = Camera.main.ScreenToWorldPoint(touches.PositionPreviousGet());
        Vector2 positionNew = Camera.main.ScreenToWorldPoint(touches.PositionCurrentGet());
        Vector2 positionDeltaAll = positionNew - positionOld;
        float distanceAll = positionDeltaAll.magnitude;

        // Swiped cell analysis
        positionDeltaAll.Normalize();
        float step = TOUCH_STEP;
        for (float distanceStep = step; distanceStep < distanceAll; distanceStep += step) {
          // Select cell on the way
          Vector2 positionSwipe = positionOld + distanceStep * positionDeltaAll;
          CellSelect(positionSwipe);
        }

        // Check the final position
        CellSelect(positionNew);
      }
  } else if (m_blockSelected != null) {
    CellsValidate();
  }
}

/// @fn ExplicitUpdate(void)
/// Update grid state.
public override void ExplicitUpdate() {
  // Update grid state
  GridUpdate();

  // Update cells
  CellsUpdate();

  // Update graphics
  m_explosions.ExplicitUpdate();
  m_points.ExplicitUpdate();
  MessageUpdate();
}

/// @fn GridUpdate(void)
/// Advance the grid state while cells are not rested.
private void GridUpdate() {
	// After all blocks fell down...
	if (0 != (m_flag & FLAG_FALLING) && CellsStateReachedWait(CBlock.EState.ANCHORED)) {
		// Stop waiting
		m_flag &= ~FLAG_FALLING;

    // Generate messages
    if (!m_mode.MeterEndedIs()) {
  	  MessageNext(false);
    }

		// Generate some combos
		if (CellsComboValidate()) {
			CellsComboClear();
		} else {
  		CellsComboClear();
			DeadlockCheck();
		}
	}

	// After all blocks have been relocated...
	if (0 != (m_flag & FLAG_RELOCATING)) {
		// Stop waiting
		m_flag &= ~FLAG_RELOCATING;

		// Clean exploded blocks
		for (int i = 0; i < COL_COUNT; ++i) {
			for (int j = 0; j < ROW_COUNT; ++j) {
				CBlock block = m_cells[i][j];
				if (null != block && block.ExplodedIs()) {
				  block.Kill();
					m_cells[i][j] = null;
				}
			}
		}

		// Relocated blocks compact the grid
		CellsRelocate();

		// ...then when playable blocks are Far Far Away, allowed to shuffle
		CellsPlayableCheck(false);

		// Tutorial mask according to the grid state
		CellsTutorialUnmask();

		// Then fall blocks...
		Fall();
	}

	// Only when old colors are gone...
	if (0 != (m_flag & FLAG_RECOLORING) && CellsStateLeavedWait(CBlock.EState.RECOLORING)) {
		// Stop waiting
		m_flag &= ~FLAG_RECOLORING;

		// Then fall new blocks...
		Fall();
	}

	// When blocks are completely terminated...
	if (0 != (m_flag & FLAG_TERMINATING) && CellsStateReachedWait(CBlock.EState.TERMINATED)) {
		// Stop waiting
		m_flag &= ~FLAG_TERMINATING;
	}

	// When blocks are completely continued...
	if (0 != (m_flag & FLAG_CONTINUING) && CellsStateReachedWait(CBlock.EState.ANCHORED)) {
		// Stop waiting
		m_flag &= ~FLAG_CONTINUING;

		// Then fall new blocks...
		Fall();
	}

	// Grid is rested: time for a deadlock check
	if (m_hintTimer.OverIs()) {
		CellsHintHighlight();
	}

	// Update timer
 	m_hintTimer.Update();
}

/// @fn CellsUpdate(void)
/// Update cells state.
private void CellsUpdate() {
	// Update cells state
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block) {
				block.ExplicitUpdate();
			}
		}
	}

	// Verify cells collisions
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 1; row < ROW_COUNT; ++row) {
			CellCollisionDetect(m_cells[col][row], m_cells[col][row - 1]);
	   	}
	}

	// Clean up update
	CBlock.s_selectionBrushesRefresh = false;
}

/// @fn CellCollisionDetect(CBlock a_top, CBlock a_bottom)
/// Edges don't allow double compenetration, simulate it if any and handling it.
private void CellCollisionDetect(CBlock a_top, CBlock a_bottom) {
	if (null == a_top || null == a_bottom) {
		return;
	}

	float depthCompenetration = a_bottom.PositionGet().z + 1 - a_top.PositionGet().z;
	if (0 < depthCompenetration) {
		a_top.CollisionHandle(depthCompenetration, a_bottom.SpeedGet());
	}
}

#endregion
////////////////////////////////////////////////////////////////////////////////

#region Public/private cells operator
//===============================================================================

/// @fn CellPositionGet(Vector3 a_position)
/// @return A world position converted in cell position.
protected Vector3 CellPositionGet(Vector3 a_position) {
	// Shift world position to first cell position
	Vector3 position = a_position - m_bottomLeft;

	// To step easily between cells
	position.x += 0.5f;
	position.y += 0.5f;

	return position;
}

/// @fn CellSelect(Vector2 a_worldPosition)
/// Select some cells and check chain validity.
/// @param a_worldPosition World position of the cell to select (could be not one)
/// @return True when selection must break, false to continue.
protected bool CellSelect(Vector2 a_worldPosition) {
  if (!m_selectionAllowed) {
    return false;
  }

  // Find position in grid
  int col, row;
  CellFind(a_worldPosition, out col, out row);

  // Verify cell availability
  CBlock cell = null;
  if (0 <= col && 0 <= row) {
    cell = m_cells[col][row];
  }

  if (null != cell && cell.SelectableIs() && null == m_blockSelected) {
    // Select the first block
    m_selectionCount = 1;
    cell.Select(cell.ColorGet());
    m_selectionColorFlag = cell.ColorMatchFlagGet();
    m_blockSelected = cell;
  } else if (null != cell && cell.SelectableIs()
    && null != m_blockSelected
    && CellNeighborSelectedIs(col, row)
    && cell.ColorMatch(m_selectionColorFlag)
  ) {
    // Selecting next block...
    m_selectionCount++;
    cell.Select(m_blockSelected.ColorGet());
    m_selectionColorFlag &= cell.ColorMatchFlagGet();
  } else if (null != m_blockSelected) {
    if (null == cell || !cell.SelectedIs()) {
      // Cancel chain if player hits a non appropriate cell
      if (CellsSelectedAreaCheck(a_worldPosition)) {
        // Select nearest block of the missed neighbour
        CellsNeighborNearestSelect(a_worldPosition, col, row);
      } else {
        m_selectionAllowed = false;
        CellsValidate();
        return true;
      }
    }
  }

  return false;
}

/// @fn CellsNeighborNearestSelect(Vector2 a_worldPosition)
/// Find the nearest neighbour of the selected cell then add it to the selection.
protected bool CellsNeighborNearestSelect(Vector2 a_worldPosition, int a_col, int a_row) {
	// Cell of reference
	Vector3 position = CellPositionGet(a_worldPosition);

	// Verify neighbour cells
	bool neighborSelected = false;
	neighborSelected |= CellNeighborNearestSelect(position, a_col - 1, a_row);
	neighborSelected |= CellNeighborNearestSelect(position, a_col + 1, a_row);
	neighborSelected |= CellNeighborNearestSelect(position, a_col, a_row - 1);
	neighborSelected |= CellNeighborNearestSelect(position, a_col, a_row + 1);
	return neighborSelected;
}

/// @fn CellNeighborNearestSelect(Vector3 a_gridPosition, int a_neighborCol, int a_neighborRow)
/// Check a neigbour is close enough to consider it selected.
/// @param a_neighborCol Col of the neighbour to consider.
/// @param a_neighborRow Row of the neighbour to consider.
protected bool CellNeighborNearestSelect(Vector3 a_gridPosition, int a_neighborCol, int a_neighborRow) {
	// Verify bounds
	if (0 > a_neighborCol || COL_COUNT <= a_neighborCol || 0 > a_neighborRow || ROW_COUNT <= a_neighborRow) {
		return false;
	}

  // Validate column or row difference
	if (1.0f < Mathf.Abs(a_gridPosition.x - a_neighborCol) && 1.0f < Mathf.Abs(a_gridPosition.y - a_neighborRow)) {
		return false;
	}

	// Validate neighbor state
	CBlock neighbor = m_cells[a_neighborCol][a_neighborRow];
	if (null != neighbor && neighbor.SelectableIs() && null != m_blockSelected
	 && CellNeighborSelectedIs(a_neighborCol, a_neighborRow) && neighbor.ColorMatch(m_selectionColorFlag)) {

		// Add missed cell, considering it selected
		m_selectionCount++;
		neighbor.Select(m_blockSelected.ColorGet());
		m_selectionColorFlag &= neighbor.ColorMatchFlagGet();

		return true;
	}

	return false;
}

/// @fn CellFind(Vector2 a_worldPosition, out int a_col, out int a_row)
/// @return True when the world position point to a cell, otherwise false.
/// @param a_col Remplaced with the column of the pointed cell.
/// @param a_row Remplaced with the row of the pointed cell.
protected bool CellFind(Vector2 a_worldPosition, out int a_col, out int a_row) {
	// Fetch position in grid
	Vector3 position = CellPositionGet(a_worldPosition);

	// Out of grid
	if (0 > position.x || position.x >= COL_COUNT || 0 > position.y || position.y >= ROW_COUNT) {
		a_col = -1;
		a_row = -1;
		return false;
	}

	a_col = (int)position.x;
	a_row = (int)position.y;

	return true;
}
public bool CellFind(CBlock a_block, out int a_col, out int a_row) {
	for (int col = 0; col < CGrid.COL_COUNT; ++col) {
  		for (int row = 0; row < CGrid.ROW_COUNT; ++row) {
			if (m_cells[col][row] == a_block) {
				a_col = col;
				a_row = row;
				return true;
			}
		}
	}

	a_col = -1;
	a_row = -1;
  	return false;
}

/// @fn CellsSelectedAreaCheck(Vector2 a_worldPosition)
/// Verify if the pointed position or a far cell is close enough to be considered in the current selection.
/// @param a_worldPosition  The point to check.
protected bool CellsSelectedAreaCheck(Vector2 a_worldPosition) {
	// Cell in grid
	Vector3 position = CellPositionGet(a_worldPosition);
	if (0 <= position.x && position.x < COL_COUNT && 0 <= position.y && position.y < ROW_COUNT) {
    	// Allowed to cancel on outside grid
    	int col = (int)position.x;
		int row = (int)position.y;

		// Verify cell state
		CBlock block = m_cells[col][row];
		if (null != block && block.SelectedIs()) {
			return true;
		}

		// Surrounding too selected
		if (CELL_SELECTION_TOLERANCE > CellNeighborSelectedNearestCheck(position.x, position.y)) {
			return true;
		}

		return false;
	}

	// A bit around the grid
	return -CELL_SELECTION_TOLERANCE_OUT <= position.x && position.x < COL_COUNT + CELL_SELECTION_TOLERANCE_OUT && -CELL_SELECTION_TOLERANCE_OUT <= position.y && position.y < ROW_COUNT + CELL_SELECTION_TOLERANCE_OUT;
}

/// @fn CellsStateReachedWait(int a_state)
/// @return True when all cells have reach asked state, otherwise false.
protected bool CellsStateReachedWait(CBlock.EState a_state) {
	// Verify cells
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null == block || !block.StateCheck(a_state)) {
				return false;
			}
		}
	}
	return true;
}

/// @fn CellsStateLeavedWait(int a_state)
/// @return True when all cells have leaved asked state, otherwise false.
/// @note When cells are destroyed they are null, they have leave any state.
protected bool CellsStateLeavedWait(CBlock.EState a_state) {
	// Verify cells
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block && block.StateCheck(a_state)) {
				return false;
			}
		}
	}

	return true;
}

#endregion
#region Public/private cells operator
//===============================================================================

/// @fn CellNeighborSelectedIs(int a_col, int a_row)
/// Verify if a cell is surronded by a selected cell.
protected bool CellNeighborSelectedIs(int a_col, int a_row) {
	int col = a_col - 1;
	if (0 <= col && null != m_cells[col][a_row] && m_cells[col][a_row].SelectedIs()) {
		return true;
	}

	col = a_col + 1;
	if (col < COL_COUNT && null != m_cells[col][a_row] && m_cells[col][a_row].SelectedIs()) {
		return true;
	}

	int row = a_row - 1;
	if (0 <= row && null != m_cells[a_col][row] && m_cells[a_col][row].SelectedIs()) {
		return true;
	}

	row = a_row + 1;
	if (row < ROW_COUNT && null != m_cells[a_col][row] && m_cells[a_col][row].SelectedIs()) {
		return true;
	}

	return false;
}

/// @fn CellNeighborSelectionAnalyse(int a_col, int a_row, out int a_flag)
/// @return The number of selected neigbors.
/// @param a_flag    A flag which indicate witch neighbor is selected:
/// Right: bit0
/// Up: bit1
/// Left: bit2
/// Down: bit3
/// @param a_offset Remplaced with the rotation offset to apply to a prefab to fit the
/// neighbor selection.
public int CellNeighborSelectionAnalyse(int a_col, int a_row, out int a_flag, out int a_offset) {
	int selected = 0;
	int flag = 0;
	int offset = -1;

	int col = a_col + 1;
	if (col < COL_COUNT && null != m_cells[col][a_row] && m_cells[col][a_row].SelectedIs()) {
		++selected;
		flag |= 1;
		if (offset < 0) {
			offset = 0;
		}
	}

	int row = a_row + 1;
	if (row < ROW_COUNT && null != m_cells[a_col][row] && m_cells[a_col][row].SelectedIs()) {
		++selected;
		flag |= 1 << 1;
		if (offset < 0) {
			offset = 1;
		}
	}

	col = a_col - 1;
	if (0 <= col && null != m_cells[col][a_row] && m_cells[col][a_row].SelectedIs()) {
		++selected;
		flag |= 1 << 2;
		if (offset < 0) {
			offset = 2;
		}
	}

	row = a_row - 1;
	if (0 <= row && null != m_cells[a_col][row] && m_cells[a_col][row].SelectedIs()) {
		++selected;
		flag |= 1 << 3;
		if (offset < 0) {
			offset = 3;
		}
	}

	a_flag = flag;
	a_offset = offset;

	return selected;
}

/// @fn CellNeighborCornerSelectionAnalyse(int a_col, int a_row, out int a_flag)
/// @return The number of selected corner cells.
/// @param a_flag    A flag which indicate witch corner is selected:
/// Up right: bit0
/// Up left: bit1
/// Down left: bit2
/// Down right: bit3
/// @param a_offset Remplaced with the rotation offset to apply to a prefab to fit the
/// neighbors selection.
public int CellNeighborCornerSelectionAnalyse(int a_col, int a_row, out int a_flag, out int a_offset) {
	int selected = 0;
	int flag = 0;
	int offset = -1;

	if (CellSelectedIs(a_col + 1, a_row + 1)) {
		++selected;
		flag |= 1;
		if (offset < 0) {
			offset = 0;
		}
	}

	if (CellSelectedIs(a_col - 1, a_row + 1)) {
		++selected;
		flag |= 1 << 1;
		if (offset < 0) {
			offset = 1;
		}
	}

	if (CellSelectedIs(a_col - 1, a_row - 1)) {
		++selected;
		flag |= 1 << 2;
		if (offset < 0) {
			offset = 2;
		}
	}

	if (CellSelectedIs(a_col + 1, a_row - 1)) {
		++selected;
		flag |= 1 << 3;
		if (offset < 0) {
			offset = 3;
		}
	}

	a_flag = flag;
	a_offset = offset;

	return selected;
}

/// @fn CellNeighborSelectedNearestCheck(float a_col, float a_row)
/// @return The distance to the nearest selected neighbor (INF when no selected neighbor).
protected float CellNeighborSelectedNearestCheck(float a_col, float a_row) {
	// Initial distance
	float distanceSquareMinNew = float.PositiveInfinity;

	// Verify neighbours
	int col = (int)a_col;
	int row = (int)a_row;
	CellNeighborSelectedDistanceSquareCompare(a_col, a_row, col - 1, row, distanceSquareMinNew, out distanceSquareMinNew);
	CellNeighborSelectedDistanceSquareCompare(a_col, a_row, col + 1, row, distanceSquareMinNew, out distanceSquareMinNew);
	CellNeighborSelectedDistanceSquareCompare(a_col, a_row, col - 1, row - 1, distanceSquareMinNew, out distanceSquareMinNew);
	CellNeighborSelectedDistanceSquareCompare(a_col, a_row, col - 1, row + 1, distanceSquareMinNew, out distanceSquareMinNew);
	CellNeighborSelectedDistanceSquareCompare(a_col, a_row, col + 1, row - 1, distanceSquareMinNew, out distanceSquareMinNew);
	CellNeighborSelectedDistanceSquareCompare(a_col, a_row, col + 1, row + 1, distanceSquareMinNew, out distanceSquareMinNew);
	CellNeighborSelectedDistanceSquareCompare(a_col, a_row, col, row - 1, distanceSquareMinNew, out distanceSquareMinNew);
	CellNeighborSelectedDistanceSquareCompare(a_col, a_row, col, row + 1, distanceSquareMinNew, out distanceSquareMinNew);

	return distanceSquareMinNew;
}

/// @fn CellNeighborSelectedDistanceSquareCompare(int a_x, int a_y, float a_distanceSquareMin, out float a_distanceSquareMinNew)
/// Compute and compare the distance a cell to see if it's the nearest among others.
/// @param a_distanceSquareMin Current distance to best.
/// @param a_distanceSquareMinNew Distance to best after update.
protected void CellNeighborSelectedDistanceSquareCompare(float a_col, float a_row, int a_x, int a_y, float a_distanceSquareMin, out float a_distanceSquareMinNew) {
	if (CellSelectedIs(a_x, a_y)) {
		// Add some offset to the neigbour to compare its distance, not those of the side...
		float expectedXDistance = a_col - a_x - 0.5f;
		float expectedYDistance = a_row - a_y - 0.5f;
		float distanceSquare = expectedXDistance * expectedXDistance + expectedYDistance * expectedYDistance;
		if (distanceSquare < a_distanceSquareMin) {
			a_distanceSquareMinNew = distanceSquare;
			return;
		}
	}

	a_distanceSquareMinNew = a_distanceSquareMin;
}

/// @fn CellSelectedIs(int a_col, int a_row)
/// @return True whene the specified cell is selected, otherwise false.
public bool CellSelectedIs(int a_col, int a_row) {
	// Verify grid and cell selection state
	return 0 <= a_col && a_col < COL_COUNT && 0 <= a_row && a_row < ROW_COUNT && null != m_cells[a_col][a_row] && m_cells[a_col][a_row].SelectedIs();
}

/// @fn CellsSelectedCount(void)
/// @return The number of selected cells.
public int CellsSelectedCount() {
	// Number of selected cells is allready counted
	return m_selectionCount;
}

/// @fn CellsSelectedScoreCount(void)
/// @return The score to get the selection.
public int CellsSelectedScoreCount(int a_multiplier) {
	// Count scores
	int score = 0;
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block && block.SelectedIs()) {
				score += SCORES[block.ColorGet()] * a_multiplier;
				if (TYPE_NONE != block.TypeGet()) {
					score += SCORES_SPECIAL[block.TypeGet()];
					block.SpecialExplosionScoreDisable();
				}
			}
		}
	}

	return score;
}

/// @fn CellsSelectedGravityCenterFind(out int a_gravityCol, out int a_gravityRow)
/// @return The selected cells net gravity center.
protected void CellsSelectedGravityCenterFind(out int a_gravityCol, out int a_gravityRow) {
	// Find net gravity center
	float gravityCol = 0;
	float gravityRow = 0;
	int selectedCount = 0;
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block && block.SelectedIs()) {
				gravityCol += col;
				gravityRow += row;
				selectedCount++;
			}
		}
	}

	// Find cell correlation
	if (0 < selectedCount) {
		gravityCol /= selectedCount;
		gravityRow /= selectedCount;
		
		float distanceSquareMin = Mathf.Infinity;
		int netCol = -1, netRow = -1;
		for (int col = 0; col < COL_COUNT; ++col) {
			for (int row = 0; row < ROW_COUNT; ++row) {
				CBlock block = m_cells[col][row];
				if (null != block && block.SelectedIs()) {
					float distanceCol = gravityCol - col;
					float distanceRow = gravityRow - row;
					float distanceSquare = distanceCol * distanceCol + distanceRow * distanceRow;
					if (distanceSquare < distanceSquareMin) {
						distanceSquareMin = distanceSquare;
						netCol = col;
						netRow = row;
					}
				}
			}
		}

		if (0 <= netCol && 0 <= netRow) {
			a_gravityCol = netCol;
			a_gravityRow = netRow;
			return;
		}
	}

	a_gravityCol = -1;
	a_gravityRow = -1;
}

/// @fn CellsSelectedWidthFind(void)
/// @return The width of the selection.
protected int CellsSelectedWidthFind() {
	float minColumn = Mathf.Infinity;
	float maxColumn = 0;
	int selectedCount = 0;
	for (int row = 0; row < ROW_COUNT; ++row) {
		for (int col = 0; col < COL_COUNT; ++col) {
			CBlock block = m_cells[col][row];
			if (null != block && block.SelectedIs()) {
				minColumn = Mathf.Min(col, minColumn);
				maxColumn = Mathf.Max(col, maxColumn);
				++selectedCount;
			}
		}
	}

	// Actually supposed to be different of 0
	if (0 < selectedCount) {
		return (int)Mathf.Round(maxColumn - minColumn + 1);
	}
	return 0;
}

/// @fn CellsSelectedHeightFind(void)
/// @return The height of the selection.
protected int CellsSelectedHeightFind() {
	float minRow = Mathf.Infinity;
	float maxRow = 0;
	int selectedCount = 0;
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block && block.SelectedIs()) {
				minRow = Mathf.Min(row, minRow);
				maxRow = Mathf.Max(row, maxRow);
				++selectedCount;
			}
		}
	}

	// Actually supposed to be different of 0
	if (0 < selectedCount) {
		return (int)Mathf.Round(maxRow - minRow + 1);
	}
	return 0;
}

#endregion
#region Public/private cells operator
//===============================================================================
/// @fn CellsPrefill(void)
/// Fill the grid to start the game.
protected void CellsPrefill() {
  if (m_tutorial) {
    for (int col = 0; col < COL_COUNT; ++col) {
      for (int row = 0; row < ROW_COUNT; ++row) {
        // Use the predefined tutorial layout
        int nextColor = TUTORIAL_GRID[ROW_COUNT - row - 1, col];
        m_cells[col][row] = BlockSpawn(col, row, row, TYPE_NONE, nextColor, false, 0.0f);
      }
    }
	} else {
    // Try to found the previous state
    for (int col = 0; col < COL_COUNT; ++col) {
      for (int row = 0; row < ROW_COUNT; ++row) {
		
        string suffix = col.ToString() + System.String.Empty + row.ToString();
        
		string keyColor = KEY_BLOCK_COLOR + suffix;
		string keyType = KEY_BLOCK_TYPE + suffix;
        
		int colorStored = CGameStorage.Get(keyColor, -1);
		int typeStored = CGameStorage.Get(keyType, -1);

        if (0 <= colorStored && 0 <= typeStored) {
          // Spawn a full loaded block
          m_cells[col][row] = BlockSpawn(col, row, row, typeStored, colorStored, false, 0.0f);
        }
      }
    }

    // Fill the remaining cells
    for (int col = 0; col < COL_COUNT; ++col) {
      for (int row = 0; row < ROW_COUNT; ++row) {
        if (null != m_cells[col][row]) {
          continue;
        }

        // Generate a random color which do not create any combo at start and before spawning a combo!
        m_cells[col][row] = BlockSpawn(col, row, row, TYPE_NONE, -1, false, 0.0f);
        CBlock block = m_cells[col][row];
        int tryingCount = 0;
        int colorFlagUnplayable = block.ColorFlagGet();
        while (0 < CellPlayableColorCheck(col, row, colorFlagUnplayable)) {
          int colorNext = (block.ColorGet() + 1) % CBlock.COLOR_COUNT;
          block.ColorSet(colorNext);
          colorFlagUnplayable = block.ColorFlagGet();

          // Every color has been tried
          if (CBlock.COLOR_COUNT <= ++tryingCount) {
            break;
          }
        }
      }
    }
	}
}
#endregion
#region Public/private cells operator
//===============================================================================

/// @fn CellsPlayableCheck(void)
/// Check if there is a chain to perform in the grid.
protected bool CellsPlayableCheck(bool a_hintHighlight) {
	// Check cell by cell
	m_cellsPlayableMaxLength = 0;
	m_cellsPlayableMaxCol = -1;
	m_cellsPlayableMaxRow = -1;
	m_cellsPlayableMaxColorFlag = 0;
	m_cellsPlayableAverageLength = 0;
	m_cellsPlayableAverageCol = -1;
	m_cellsPlayableAverageRow = -1;
	m_cellsPlayableAverageColorFlag = 0;

	// Slightly smaller chain than optimum
	int preferedSelection = 5;

	// Check playable cells
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			int colorFlag;
			int chainLength = CellPlayableCheck(col, row, out colorFlag);
			if (CELLS_LENGTH_MIN <= chainLength) {
        // Perfect selection
				if (chainLength > m_cellsPlayableMaxLength) {
					m_cellsPlayableMaxLength = chainLength;
					m_cellsPlayableMaxCol = col;
					m_cellsPlayableMaxRow = row;
					m_cellsPlayableMaxColorFlag = colorFlag;
					preferedSelection = CELLS_LENGTH_MIN
					+ (m_cellsPlayableMaxLength - CELLS_LENGTH_MIN) / 2;
				}

				// Average selection
				if (m_cellsPlayableAverageLength < CELLS_LENGTH_MIN
					|| Mathf.Abs(chainLength - preferedSelection) < Mathf.Abs(m_cellsPlayableAverageLength - preferedSelection)) {
					m_cellsPlayableAverageLength = chainLength;
					m_cellsPlayableAverageCol = col;
					m_cellsPlayableAverageRow = row;
					m_cellsPlayableAverageColorFlag = colorFlag;
				}
			}
		}
	}

	// Handle the hint
	CellsHint(a_hintHighlight);

	// Verify chain length
	if (0 <= m_cellsPlayableMaxCol && 0 <= m_cellsPlayableMaxRow && CELLS_LENGTH_MIN <= m_cellsPlayableMaxLength) {
		return true;
	}

	// Multiple color needed to make the chain
	return false;
}

/// @fn CellsPlayableMaxLengthGet(void)
/// @return The max playable chain length.
public int CellsPlayableMaxLengthGet() {
	return m_cellsPlayableMaxLength;
}

/// @fn CellPlayableCheck(int a_col, int a_row, ref int a_colorFlag) const
/// @return The number of cells of the combo between the hypothetical previous and next colors.
/// @return The longest unplayable chain.
/// @param a_colorFlag Remplaced with the playable color of the chain.
protected int CellPlayableCheck(int a_col, int a_row, out int a_colorFlag) {
	// Verify grid bounds
	if (0 > a_col || a_col >= COL_COUNT || 0 > a_row || a_row >= ROW_COUNT) {
		a_colorFlag = 0;
		return 0;
	}

	// Verify if the cell is usable
	CBlock cell = m_cells[a_col][a_row];
	if (null == cell) {
		a_colorFlag = 0;
		return 0;
	}

	// Verify chain length with previous color and next color
	int chainLengthPrevious = CellPlayableColorCheck(a_col, a_row,
		cell.ColorMatchFlagPreviousGet());
	int chainLengthNext = CellPlayableColorCheck(a_col, a_row,
		cell.ColorMatchFlagNextGet());

	// Take the longest chain
	if (chainLengthNext >= chainLengthPrevious) {
		a_colorFlag = cell.ColorMatchFlagNextGet();
		return chainLengthNext;
	}

	// Next color chain is worst than prevous color one
	a_colorFlag = cell.ColorMatchFlagPreviousGet();
	return chainLengthPrevious;
}

/// @fn CellPlayableColorCheck(int a_col, int a_row, int a_colorFlag) const
/// @return The number of cells of the combo made with the hypothetical color.
protected int CellPlayableColorCheck(int a_col, int a_row, int a_colorFlag) {
	// Unselect combo and supposed to be unselect comobo
	int chainLength = CellComboValidate(a_col, a_row, a_colorFlag, false);
	CellComboUnsearch(a_col, a_row);

	// Worth it?
	if (CELLS_LENGTH_MIN <= chainLength) {
		return chainLength;
	}

	return 0;
}

/// @fn CellsValidate(void)
/// Final calculation and destroy the selected cells.
/// @return
/// @li True on valid selection: the user made sufficient chain size.
/// @li False on invalid selection: the user drop the chain.
protected bool CellsValidate() {
	int selectedCount = CellsSelectedCount();

	// Verify cells selection
	if (CELLS_LENGTH_MIN > selectedCount) {
		CellsUnselect();
		Fall();
	} else {
    m_comboCount = 0;
    m_pointsOrder = 0;

    // Compute gravity center
    int color = m_blockSelected.ColorGet();
    int spawnCol, spawnRow;
    CellsSelectedGravityCenterFind(out spawnCol, out spawnRow);

    // Give a bonus when the player perform the best chain
    int multiplier = 1;
    if (m_cellsPlayableMaxLength == selectedCount) {
      CAnalytics.EventLog("Ingame_Chain", "Chain_Type", "Best");
      SoundPlayChainBest(m_blockSelected.ColorNameGet(), 0.0f, spawnCol);
      multiplier = SCORE_MULTIPLIER_LONGEST_CHAIN;
      m_cells[spawnCol][spawnRow].BonusAttach(TYPE_CROSS, color);
    } else if (CELLS_LENGTH_LONG <= selectedCount) {
      // Give a bonus when the player perform a long chain
      CAnalytics.EventLog("Ingame_Chain", "Chain_Type", "Long");
      SoundPlayChainLong(m_blockSelected.ColorNameGet(), 0.0f, spawnCol);
      multiplier = SCORE_MULTIPLIER_LONG_CHAIN;

      // Find bonus to add
      int selectionWidth = CellsSelectedWidthFind();
      int selectionHeight = CellsSelectedHeightFind();

      // Compare minimal range
      int bonusType = TYPE_SQUARE;
      if (selectionWidth > selectionHeight + 1) {
        bonusType = TYPE_HORIZONTAL;
      } else if (selectionHeight > selectionWidth + 1) {
        bonusType = TYPE_VERTICAL;
      }

      m_cells[spawnCol][spawnRow].BonusAttach(bonusType, color);
    } else {
      CAnalytics.EventLog("Ingame_Chain", "Chain_Type", "Ok");
      SoundPlayChainOk(m_blockSelected.ColorNameGet(), 0.0f, spawnCol);
      SoundPlayChainExplode(0.0f, spawnCol);
		}

    // Points cost...
    int points = CellsSelectedScoreCount(multiplier);

    PointsSpawn(spawnCol, spawnRow, color, points, 0.0f);

		if (SCORE_AWESOME <= points) {
			MessageRequest(CMessage.EType.AWESOME, false);
		} else if (SCORE_GREAT <= points) {
			MessageRequest(CMessage.EType.GREAT, false);
		} else if (SCORE_NICE <= points) {
			MessageRequest(CMessage.EType.NICE, false);
		}

    // Terminate the chain
    for (int col = 0; col < COL_COUNT; ++col) {
      for (int row = 0; row < ROW_COUNT; ++row) {
        CBlock block = m_cells[col][row];
        if (null != block && block.SelectedIs()) {
          block.Explode(0.0f);
          CellsSpecialPreExplode(col, row);
        }
      }
    }

		// Do not forget to hide the hint
		CellsHintHighlightDisable();

		// Do not forget to show the player he should repeat the action :)
		if (m_tutorial) {
		  m_tutorialStep++;
		}

    // Tell the player did a move
    m_game.MoveNotify();
	}

	// Selection effect done in any case, does not change the selectable combo count
	m_blockSelected = null;
	m_selectionCount = 0;
	m_selectionColorFlag = CBlock.COLOR_FLAG_ALL;

	// Indicate validiation result
	return CELLS_LENGTH_MIN <= selectedCount;
}

/// @fn CellsSpecialPreExplode(int a_col, int a_row)
/// Start to explode the special blocks reached by an exploding block.
protected void CellsSpecialPreExplode(int a_col, int a_row) {
	if (0 <= a_col && a_col < COL_COUNT && 0 <= a_row && a_row < ROW_COUNT) {
		CBlock block = m_cells[a_col][a_row];
		if (null != block && block.ExplodingIs()) {
			switch (block.TypeGet()) {
				case TYPE_NONE:
					break;

				case TYPE_SQUARE:
					CellsSpecialPreExplodeAround(a_col, a_row);
					break;

				default:
					if (TYPE_CROSS == block.TypeGet() || TYPE_HORIZONTAL == block.TypeGet()) {
						CellsSpecialPreExplodeRight(a_col, a_row);
						CellsSpecialPreExplodeLeft(a_col, a_row);
					}
					if (TYPE_CROSS == block.TypeGet() || TYPE_VERTICAL == block.TypeGet()) {
						CellsSpecialPreExplodeUp(a_col, a_row);
						CellsSpecialPreExplodeDown(a_col, a_row);
					}
					break;
			}
		}
	}
}

/// @fn CellsSpecialPreExplodeUp(int a_col, int a_row)
/// Start to special explode all above blocks.
protected void CellsSpecialPreExplodeUp(int a_col, int a_row) {
	for (int row = a_row + 1; row < ROW_COUNT; ++row) {
		CellSpecialPreExplode(a_col, row);
	}
}

/// @fn CellsSpecialPreExplodeDown(int a_col, int a_row)
/// Start to special explode all below blocks.
protected void CellsSpecialPreExplodeDown(int a_col, int a_row) {
	for (int row = a_row - 1 ; 0 <= row; --row) {
		CellSpecialPreExplode(a_col, row);
	}
}

/// @fn CellsSpecialPreExplodeRight(int a_col, int a_row)
/// Start to special explode all right blocks.
protected void CellsSpecialPreExplodeRight(int a_col, int a_row) {
	for (int col = a_col + 1; col < COL_COUNT; ++col) {
		CellSpecialPreExplode(col, a_row);
	}
}

/// @fn CellsSpecialPreExplodeLeft(int a_col, int a_row)
/// Start to special explode all left blocks.
protected void CellsSpecialPreExplodeLeft(int a_col, int a_row) {
	for (int col = a_col - 1; 0 <= col; --col) {
		CellSpecialPreExplode(col, a_row);
	}
}

/// @fn CellsSpecialPreExplodeAround(int a_col, int a_row)
/// Start to special explode all around blocks.
protected void CellsSpecialPreExplodeAround(int a_col, int a_row) {
	CellSpecialPreExplode(a_col - 1, a_row - 1);
	CellSpecialPreExplode(a_col - 1, a_row);
	CellSpecialPreExplode(a_col - 1, a_row + 1);
	CellSpecialPreExplode(a_col, a_row - 1);
	CellSpecialPreExplode(a_col, a_row + 1);
	CellSpecialPreExplode(a_col + 1, a_row - 1);
	CellSpecialPreExplode(a_col + 1, a_row);
	CellSpecialPreExplode(a_col + 1, a_row + 1);
}

/// @fn CellSpecialPreExplode(int a_col, int a_row)
/// Pre Explode a special cell.
protected void CellSpecialPreExplode(int a_col, int a_row) {
	if (0 <= a_col && a_col < COL_COUNT && 0 <= a_row && a_row < ROW_COUNT) {
		CBlock block = m_cells[a_col][a_row];
		if (null != block && block.ExplodableIs() && !block.PreExplodingIs() && !block.SelectedIs() && !block.ComboSearchedIs()) {
			block.SpecialPreExplode();

			switch (block.TypeGet()) {
				case TYPE_NONE:
					break;

				case TYPE_SQUARE:
					CellsSpecialPreExplodeAround(a_col, a_row);
					break;

				default:
					if (TYPE_CROSS == block.TypeGet() || TYPE_HORIZONTAL == block.TypeGet()) {
						CellsSpecialPreExplodeRight(a_col, a_row);
						CellsSpecialPreExplodeLeft(a_col, a_row);
					}
					if (TYPE_CROSS == block.TypeGet() || TYPE_VERTICAL == block.TypeGet()) {
						CellsSpecialPreExplodeUp(a_col, a_row);
						CellsSpecialPreExplodeDown(a_col, a_row);
					}
					break;
			}
		}
	}
}

/// @fn BlockSpecialExplosionNotify(CBlock a_block)
/// Call back for explode special block
public void BlockSpecialExplosionNotify(CBlock a_block) {
	int col,row;
	CellFind(a_block,out col,out row);

	if (a_block == null || col < 0 || row < 0) {
	return;
	}

	SoundPlay("BonusExplode",DVolume.MEDIUM,0,col);
	
	int chainCount = a_block.SpecialExplosionChainCountGet();
	if (CHAIN_COUNT_AWESOME < chainCount) {
		MessageRequest(CMessage.EType.AWESOME, false);
	} else if (CHAIN_COUNT_GREAT < chainCount) {
		MessageRequest(CMessage.EType.GREAT, false);
	} else if (CHAIN_COUNT_NICE < chainCount) {
		MessageRequest(CMessage.EType.NICE, false);
	}

	
	int type = a_block.TypeGet();
	int color = a_block.ColorGet();
	if (TYPE_SQUARE == type) {
		// Square does not need chain balance
		CellsSpecialExplodeAround(col, row, color, chainCount);
		bool greaterRow = row + 1 < ROW_COUNT;
		bool lowerRow = 0 <= row - 1;
		bool lowerCol = 0 <= col - 1;
		bool greaterCol = col + 1 < COL_COUNT;
		if (lowerCol && greaterCol && greaterRow && lowerRow) {
			ExplosionSpawn(col, row, color, CExplosion.EDirection.SQUARE_FULL,
				2.0f, chainCount);
		} else if (!lowerRow && greaterRow && !lowerCol && greaterCol) {
			ExplosionSpawn(col, row, color, CExplosion.EDirection.SQUARE_QUARTER_UP_RIGHT,
				1.0f, chainCount);
		} else if (!lowerRow && greaterRow && lowerCol && !greaterCol) {
			ExplosionSpawn(col, row, color, CExplosion.EDirection.SQUARE_QUARTER_UP_LEFT,
				1.0f, chainCount);
		} else if (lowerRow && !greaterRow && lowerCol && !greaterCol) {
			ExplosionSpawn(col, row, color, CExplosion.EDirection.SQUARE_QUARTER_DOWN_LEFT,
				1.0f, chainCount);
		} else if (lowerRow && !greaterRow && !lowerCol && greaterCol) {
			ExplosionSpawn(col, row, color, CExplosion.EDirection.SQUARE_QUARTER_DOWN_RIGHT,
				1.0f, chainCount);
		} else if (!lowerCol) {
			ExplosionSpawn(col, row, color, CExplosion.EDirection.SQUARE_HALF_RIGHT,
				2.0f, chainCount);
		} else if (!lowerRow) {
			ExplosionSpawn(col, row, color, CExplosion.EDirection.SQUARE_HALF_UP,
				2.0f, chainCount);
		} else if (!greaterCol) {
			ExplosionSpawn(col, row, color, CExplosion.EDirection.SQUARE_HALF_LEFT,
				2.0f, chainCount);
		} else if (!greaterRow) {
			ExplosionSpawn(col, row, color, CExplosion.EDirection.SQUARE_HALF_DOWN,
				2.0f, chainCount);
		}
	} else {
		if (TYPE_CROSS == type || TYPE_HORIZONTAL == type) {
			CellsSpecialExplodeRight(col, row, color, chainCount);
			CellsSpecialExplodeLeft(col, row, color, chainCount);
			ExplosionSpawn(col, row, color, CExplosion.EDirection.LINE_HALF_LEFT,
				col, chainCount);
			ExplosionSpawn(col, row, color, CExplosion.EDirection.LINE_HALF_RIGHT,
				COL_COUNT - col - 1, chainCount);
		}
		if (TYPE_CROSS == type || TYPE_VERTICAL == type) {
			CellsSpecialExplodeUp(col, row, color, chainCount);
			CellsSpecialExplodeDown(col, row, color, chainCount);
			ExplosionSpawn(col, row, color, CExplosion.EDirection.LINE_HALF_UP,
				ROW_COUNT - row - 1, chainCount);
			ExplosionSpawn(col, row, color, CExplosion.EDirection.LINE_HALF_DOWN,
				row, chainCount);
		}
  	}

  	//award score
	if (a_block.SpecialExplosionScoreEnabledIs()) {
		PointsSpawn(col, row, a_block.ColorGet(), SCORES_SPECIAL[type] * chainCount, 0.0f);
	}
}

/// @fn CellsSpecialExplodeUp(int a_col, int a_row, int a_color, int a_chainCount)
/// Start to special explode all above blocks.
protected void CellsSpecialExplodeUp(int a_col, int a_row, int a_color, int a_chainCount) {
	int chainCount = a_chainCount;
	float delay = 0.0f;
	for (int row = a_row + 1; row < ROW_COUNT; ++row) {
		chainCount = CellSpecialExplode(a_col, row, a_color, chainCount, delay);

		// Effect delay due to propagation
		delay += CBlock.EXPLOSION_SPECIAL_DELAY;
	}
}

/// @fn CellsSpecialExplodeDown(int a_col, int a_row, int a_color, int a_chainCount)
/// Start to special explode all below blocks.
protected void CellsSpecialExplodeDown(int a_col, int a_row, int a_color, int a_chainCount) {
	int chainCount = a_chainCount;
	float delay = 0.0f;
	for (int row = a_row - 1 ; 0 <= row; --row) {
		chainCount = CellSpecialExplode(a_col, row, a_color, chainCount, delay);

		// Effect delay due to propagation
		delay += CBlock.EXPLOSION_SPECIAL_DELAY;
	}
}

/// @fn CellsSpecialExplodeRight(int a_col, int a_row, int a_color, int a_chainCount)
/// Start to special explode all right blocks.
protected void CellsSpecialExplodeRight(int a_col, int a_row, int a_color, int a_chainCount) {
	int chainCount = a_chainCount;
	float delay = 0.0f;
	for (int col = a_col + 1; col < COL_COUNT; ++col) {
		chainCount = CellSpecialExplode(col, a_row, a_color, chainCount, delay);

		// Effect delay due to propagation
		delay += CBlock.EXPLOSION_SPECIAL_DELAY;
	}
}

/// @fn CellsSpecialExplodeLeft(int a_col, int a_row, int a_color, int a_chainCount)
/// Start to special explode all left blocks.
protected void CellsSpecialExplodeLeft(int a_col, int a_row, int a_color, int a_chainCount) {
	int chainCount = a_chainCount;
	float delay = 0.0f;
	for (int col = a_col - 1; 0 <= col; --col) {
		chainCount = CellSpecialExplode(col, a_row, a_color, chainCount, delay);

		// Effect delay due to propagation
		delay += CBlock.EXPLOSION_SPECIAL_DELAY;
	}
}

/// @fn CellsSpecialExplodeAround(int a_col, int a_row, int a_color, int a_chainCount)
/// Start to special explode all directly around blocks.
public void CellsSpecialExplodeAround(int a_col, int a_row, int a_color, int a_chainCount) {
	CellSpecialExplode(a_col - 1, a_row - 1, a_color, a_chainCount, 0.0f);
	CellSpecialExplode(a_col - 1, a_row, a_color, a_chainCount, 0.0f);
	CellSpecialExplode(a_col - 1, a_row + 1, a_color, a_chainCount, 0.0f);
	CellSpecialExplode(a_col, a_row - 1, a_color, a_chainCount, 0.0f);
	CellSpecialExplode(a_col, a_row + 1, a_color, a_chainCount, 0.0f);
	CellSpecialExplode(a_col + 1, a_row - 1, a_color, a_chainCount, 0.0f);
	CellSpecialExplode(a_col + 1, a_row, a_color, a_chainCount, 0.0f);
	CellSpecialExplode(a_col + 1, a_row + 1, a_color, a_chainCount, 0.0f);
}

/// @fn CellSpecialExplode(int a_col, int a_row, int a_color, int a_chainCount, float a_delay)
/// Explode one block and update the chain count.
/// @param a_chainCount Current chain count.
/// @return The chain count for the next cell.
public int CellSpecialExplode(int a_col, int a_row, int a_color, int a_chainCount, float a_delay) {
	// Supposed to be exploded
	int chainCount = a_chainCount;

	if (0 <= a_col && a_col < COL_COUNT && 0 <= a_row && a_row < ROW_COUNT) {
		CBlock block = m_cells[a_col][a_row];
		if (null != block && block.ExplodableIs() && !block.SelectedIs()) {
			// Only special blocks increase the chain
			if (TYPE_NONE != block.TypeGet()) {
				chainCount++;
			}

			// Explode this block
			block.SpecialExplode(a_color, chainCount, a_delay);
		}
	}
	return chainCount;
}

/// @fn CellsUnselect(void)
/// Cancel the actual chain
protected void CellsUnselect() {
	AActor.SoundPlay("ChainCancel", DVolume.LOW);
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block && block.SelectedIs()) {
				block.Unselect();
			}
		}
	}
}

/// @fn CellsRelocate(void)
/// Compact available cells in a pile on the botton
protected void CellsRelocate() {
	// Column by column
	for (int col = 0; col < COL_COUNT; ++col) {
		// Find a cell to store the next one
		int nextRowFree = -1;
		for (int row = 0; row < ROW_COUNT; ++row) {
			if (nextRowFree < 0 && null == m_cells[col][row]) {
				nextRowFree = row;
				break;
			}
		}

		if (0 <= nextRowFree) {
			// Push down remaining cells
			bool missingDetected = true;
			for (int row = nextRowFree; row < ROW_COUNT; ++row) {
				CBlock block = m_cells[col][row];
				if (null != block) {
					if (block.RelocatableIs()) {
						m_cells[col][row] = null;
						BlockRelocate(block, col, nextRowFree);
						m_cells[col][nextRowFree] = block;
						++nextRowFree;
					} else {
						missingDetected = false;
						break;
					}
				}
			}

			// Complete with new blocks
			if (missingDetected) {
				for (int row = nextRowFree; row < ROW_COUNT; ++row) {
					float positionDepth = ROW_COUNT;
					float speed = 0.0f;
					if (0 < row) {
						CBlock blockBelow = m_cells[col][row - 1];
						if (null != blockBelow) {
							float rowBelow = blockBelow.PositionGet().z - m_bottomLeft.z;
							if (rowBelow >= ROW_COUNT - 1) {
								positionDepth = rowBelow + 1;
								speed = blockBelow.SpeedGet();
							}
						}
					}
					m_cells[col][row] = BlockSpawn(col, row, positionDepth, TYPE_NONE, -1, true, speed);
				}
			}
		}
	}
}

/// @fn CellsRecolor(void)
/// Keep a playable grid, no matter what.
protected void CellsRecolor() {
	// Reset cells
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block) {
				block.ColorFlagClear();
			}
		}
	}
			
	// Generate a random color which do not create any combo at start and before spawning a combo!
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block) {
				int colorNext = Random.Range(0, CBlock.COLOR_COUNT);
				block.Recolor(colorNext);
        int tryingCount = 0;
        int colorFlagUnplayable = block.ColorFlagGet();
        while (0 < CellPlayableColorCheck(col, row, colorFlagUnplayable)) {
					colorNext = (block.ColorGet() + 1) % CBlock.COLOR_COUNT;
					block.ColorSet(colorNext);
          colorFlagUnplayable = block.ColorFlagGet();

          // Every color has been tried
          if (CBlock.COLOR_COUNT <= ++tryingCount) {
            break;
          }
				}
			}
		}
	}
}

/// @fn CellsTerminate(void)
/// Terminate the grid animations.
protected void CellsTerminate() {
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block) {
				block.Terminate();
			}
		}
	}
}

/// @fn CellsContinue(
/// Continue the grid animations.
protected void CellsContinue() {
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block) {
				block.Continue();
			}
		}
	}
}

/// @fn CellsComboClear(void) const
/// @brief Clear all cells combo states.
protected void CellsComboClear() {
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock cell = m_cells[col][row];
			if (null != cell) {
				cell.ComboClear();
			}
		}
	}
}

/// @fn CellsComboValidate(void)
/// Check and launch combos explosion.
/// @return Whether the grid has been transformed.
protected bool CellsComboValidate() {
	// Validate cells
	int combo = 0;
	int color = 0;
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock cell = m_cells[col][row];
			if (null != cell) {
				int chainCount = CellComboValidate(col, row, cell.ColorFlagGet(), true);
				if (CELLS_LENGTH_MIN <= chainCount) {
					// Color of the combo
					++combo;
					color = cell.ColorGet();

					// Compute gravity center
					int spawnCol;
					int spawnRow;
					CellsComboGravityCenterFind(out spawnCol, out spawnRow);

					// Give a bonus when the player perform the best chain
					if (chainCount == m_cellsPlayableMaxLength) {
						SoundPlayChainBest(cell.ColorNameGet(), COMBO_SHOW_DURATION, spawnCol);
						m_cells[spawnCol][spawnRow].BonusAttach(TYPE_CROSS, color);
					} else if (CELLS_LENGTH_LONG <= chainCount) {
						// Give a bonus when the player perform a long chain
						SoundPlayChainLong(cell.ColorNameGet(), COMBO_SHOW_DURATION, spawnCol);

						// Find bonus to add
						int selectionWidth = CellsComboSearchedWidthFind();
						int selectionHeight = CellsComboSearchedHeightFind();

						// Compare minimal range
						int bonusType = TYPE_SQUARE;
						if (selectionWidth > selectionHeight + 1) {
						  bonusType = TYPE_HORIZONTAL;
						} else if (selectionHeight > selectionWidth + 1) {
						  bonusType = TYPE_VERTICAL;
						}

						m_cells[spawnCol][spawnRow].BonusAttach(bonusType, color);
					} else {
						SoundPlayChainOk(cell.ColorNameGet(), COMBO_SHOW_DURATION, spawnCol);
					}

          // Points cost...
          int chainCountScored = m_comboCount + combo + 1;
          int points = CellsComboScoreCount(chainCountScored);

          PointsSpawn(spawnCol, spawnRow, color, points, COMBO_SHOW_DURATION);

					// Give some messages
					if (SCORE_AWESOME <= points) {
						MessageRequest(CMessage.EType.AWESOME, false);
					} else if (SCORE_GREAT <= points) {
						MessageRequest(CMessage.EType.GREAT, false);
					} else if (SCORE_NICE <= points) {
						MessageRequest(CMessage.EType.NICE, false);
					}

					// Validate and explode all combo blocks
					CellComboExplode(col, row);
				} else {
					CellComboUnsearch(col, row);
				}
			}
		}
	}

	// Special explode allowed
	if (0 < combo) {
		// No reason to explode a combo when the player is doing a chain
		CellsHintHighlightDisable();
		m_comboCount += combo;
		return true;
	}
	m_comboCount = 0;
	return false;
}

/// @fn CellsComboScoreCount(int a_multiplier)
/// @return the actual combo score.
/// @note If more than one combo is counted in the return value of this function.
/// Give the sum of the combo score...
public int CellsComboScoreCount(int a_multiplier) {
	// Count scores
	int score = 0;
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block && block.ComboSearchedIs()) {
				score += SCORES[block.ColorGet()] * a_multiplier;
				if (TYPE_NONE != block.TypeGet()) {
					score += SCORES_SPECIAL[block.TypeGet()];
					block.SpecialExplosionScoreDisable();
				}
			}
		}
	}

	return score;
}

/// @fn CellComboValidate(int a_col, int a_row, int a_colorFlag)
/// @return The superior and combo state.
protected int CellComboValidate(int a_col, int a_row, int a_colorFlag, bool a_denySelected) {
	// Initial state
	int combo = 0;

	// Search
	if (0 <= a_col && a_col < COL_COUNT && 0 <= a_row && a_row < ROW_COUNT) {
		CBlock block = m_cells[a_col][a_row];
		if (null != block && (!a_denySelected || !block.SelectedIs()) && !block.ExplodingIs()
			&& !block.ComboSearchedIs() && block.ColorMatch(a_colorFlag)) {
			// Fetch block as valid
			++combo;
			block.ComboSearch();

			// Found any combo around
			combo += CellComboValidate(a_col - 1, a_row, a_colorFlag, a_denySelected);
			combo += CellComboValidate(a_col + 1, a_row, a_colorFlag, a_denySelected);
			combo += CellComboValidate(a_col, a_row - 1, a_colorFlag, a_denySelected);
			combo += CellComboValidate(a_col, a_row + 1, a_colorFlag, a_denySelected);
		}
	}

	return combo;
}

/// @fn CellComboExplode(int a_col, int a_row)
/// Explode the combo
protected void CellComboExplode(int a_col, int a_row) {
	// Verify bounds
	if (0 > a_col || a_col >= COL_COUNT || 0 > a_row || a_row >= ROW_COUNT) {
		return;
	}

	// Verify combo
	CBlock cell = m_cells[a_col][a_row];
	if (null == cell || !cell.ComboSearchedIs()) {
		return;
	}

	// Validate and make it explode
	cell.ComboClear();
	cell.Explode(COMBO_SHOW_DURATION);
	CellsSpecialPreExplode(a_col, a_row);

	// Explode further combo
	CellComboExplode(a_col - 1, a_row);
	CellComboExplode(a_col + 1, a_row);
	CellComboExplode(a_col, a_row - 1);
	CellComboExplode(a_col, a_row + 1);
}

/// @fn CellComboUnsearch(int a_col, int a_row)
/// Unmark as searched a combo.
protected void CellComboUnsearch(int a_col, int a_row) {
	// Verify bounds
	if (0 > a_col || a_col >= COL_COUNT || 0 > a_row || a_row >= ROW_COUNT) {
		return;
	}

	// Verify combo
	CBlock cell = m_cells[a_col][a_row];
	if (null == cell || !cell.ComboSearchedIs()) {
		return;
	}

	// Reset search state
	cell.ComboUnsearch();

	// Search further combo
	CellComboUnsearch(a_col - 1, a_row);
	CellComboUnsearch(a_col + 1, a_row);
	CellComboUnsearch(a_col, a_row - 1);
	CellComboUnsearch(a_col, a_row + 1);
}

/// @fn CellsComboGravityCenterFind(out int a_colGravity, out int a_rowGravity)
/// @return The center of the previous combos gravity point.
protected void CellsComboGravityCenterFind(out int a_gravityCol, out int a_gravityRow) {
	float gravityCol = 0;
	float gravityRow = 0;
	int selectedCount = 0;
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block && block.ComboSearchedIs()) {
				gravityCol += col;
				gravityRow += row;
				selectedCount++;
			}
		}
	}

	// Find cell correlation
	if (0 < selectedCount) {
		gravityCol /= selectedCount;
		gravityRow /= selectedCount;
		
		float distanceSquareMin = Mathf.Infinity;
		int netCol = -1, netRow = -1;
		for (int col = 0; col < COL_COUNT; ++col) {
			for (int row = 0; row < ROW_COUNT; ++row) {
				CBlock block = m_cells[col][row];
				if (null != block && block.ComboSearchedIs()) {
					float distanceCol = gravityCol - col;
					float distanceRow = gravityRow - row;
					float distanceSquare = distanceCol * distanceCol + distanceRow * distanceRow;
					if (distanceSquare < distanceSquareMin) {
						distanceSquareMin = distanceSquare;
						netCol = col;
						netRow = row;
					}
				}
			}
		}

		if (0 <= netCol && 0 <= netRow) {
			a_gravityCol = netCol;
			a_gravityRow = netRow;
			return;
		}
	}

	a_gravityCol = -1;
	a_gravityRow = -1;
}

/// @fn CellsComboSearchedWidthFind(void)
/// @return The width of the combos found.
protected int CellsComboSearchedWidthFind() {
	float minColumn = Mathf.Infinity;
	float maxColumn = 0;
	int selectedCount = 0;
	for (int row = 0; row < ROW_COUNT; ++row) {
		for (int col = 0; col < COL_COUNT; ++col) {
			CBlock block = m_cells[col][row];
			if (null != block && block.ComboSearchedIs()) {
				minColumn = Mathf.Min(col, minColumn);
				maxColumn = Mathf.Max(col, maxColumn);
				++selectedCount;
			}
		}
	}

	// At least one (it is even bigger than 5).
	if (0 < selectedCount) {
		return (int)Mathf.Round(maxColumn - minColumn + 1);
	}
	return 0;
}

/// @fn CellsComboSearchedHeightFind(void)
/// @return The height of the combos found.
protected int CellsComboSearchedHeightFind() {
	float minRow = Mathf.Infinity;
	float maxRow = 0;
	int selectedCount = 0;
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock block = m_cells[col][row];
			if (null != block && block.ComboSearchedIs()) {
				minRow = Mathf.Min(row, minRow);
				maxRow = Mathf.Max(row, maxRow);
				++selectedCount;
			}
		}
	}

	// At least one (it is even bigger than 5).
	if (0 < selectedCount) {
		return (int)Mathf.Round(maxRow - minRow + 1);
	}
	return 0;
}

/// @fn CellsHint(void)
/// @brief Display in white the best colorchain to do.
protected void CellsHint(bool a_highlight) {
	// Remove all hints
	for (int i = 0; i < COL_COUNT; ++i) {
		for (int j = 0; j < ROW_COUNT; ++j) {
			CBlock cell = m_cells[i][j];
			if (null != cell) {
				cell.Unhint();
			}
		}
	}

	// Average selection or maximum selection
	int col = m_cellsPlayableAverageCol;
	int row = m_cellsPlayableAverageRow;
	int colorFlag = m_cellsPlayableAverageColorFlag;

	if (m_tutorial) {
	  col = m_cellsPlayableMaxCol;
	  row = m_cellsPlayableMaxRow;
	  colorFlag = m_cellsPlayableMaxColorFlag;
	}

	// Hint only when the player is done
	if (a_highlight && 0 <= col && 0 <= row) {
		CellComboValidate(col, row, colorFlag, false);
		CellComboHint(col, row);
		CellsHintHighlightEnable();
	} else {
		CellsHintHighlightDisable();
	}
}

/// @fn CellComboHint(void)
/// @brief Verify the combo and give a white hint for the chain.
protected void CellComboHint(int a_col, int a_row) {
	// Verify bounds
	if (0 > a_col || a_col >= COL_COUNT || 0 > a_row || a_row >= ROW_COUNT) {
		return;
	}

	// Verify selected combo
	CBlock cell = m_cells[a_col][a_row];
	if (null == cell || !cell.ComboSearchedIs()) {
		return;
	}

	// Validate and hint combo
	cell.ComboClear();
	cell.Hint();

	// Show neighbors too
	CellComboHint(a_col - 1, a_row);
	CellComboHint(a_col + 1, a_row);
	CellComboHint(a_col, a_row - 1);
	CellComboHint(a_col, a_row + 1);
}

/// @fn CellsHintHighlight(void)
/// @brief Make all playable cells blink to create a visual hint.
protected void CellsHintHighlight() {
	// Regenerate hint blinking, disabled or not
	m_hintTimer.Start(HintDelayGet());

	// But make it just when the player hasn't play for a while...
	if (m_mode.MeterEndedIs() || !m_hintHighlightNeeded || null != m_blockSelected || FLAG_NONE != m_flag) {
		return;
	}

	// Make all hinted cells highlight
	for (int col = 0; col < COL_COUNT; ++col) {
		for (int row = 0; row < ROW_COUNT; ++row) {
			CBlock cell = m_cells[col][row];
			if (null != cell && cell.HintIs()) {
				cell.HintHighlight();
			}
		}
	}
}

/// @fn CellsHintHighlightEnable
/// @brief Allow to highlight combo hint.
protected void CellsHintHighlightEnable() {
	m_hintHighlightNeeded = true;
	m_hintTimer.Start(HintDelayGet());
}

/// @fn CellsHintHighlightDisable
/// @brief Wait next hint refresh.
protected void CellsHintHighlightDisable() {
	m_hintHighlightNeeded = false;
	m_hintTimer.Clear();
}

/// @fn HintDelayGet
/// @brief Delay before the next hint refresh.
protected float HintDelayGet() {
	return m_tutorial ? HINT_DELAY_TUTORIAL : HINT_DELAY;
}

/// @fn CellsTutorialMask(void)
/// Hide unplayable blocks until the player reach the end of the tutorial.
protected void CellsTutorialMask() {
  m_tutorialInputLocked = false;
  if (!m_tutorial || ETutorialStep.CHAIN_FOURTH_NO_MASK <= m_tutorialStep) {
    return;
  }

  for (int col = 0; col < COL_COUNT; ++col) {
    for (int row = 0; row < ROW_COUNT; ++row) {
      CBlock block = m_cells[col][row];
      if (null != block && !block.HintIs()) {
        block.TutorialMask();
      }
    }
  }
}

/// @fn CellsTutorialUnmask(void)
/// Remove mask when the tutorial is updated.
protected void CellsTutorialUnmask() {
  if(!m_tutorial) {
    return;
  }
  if (ETutorialStep.CHAIN_FOURTH_NO_MASK > m_tutorialStep) {
    m_tutorialInputLocked = true;
  }

  for (int col = 0; col < COL_COUNT; ++col) {
    for (int row = 0; row < ROW_COUNT; ++row) {
      CBlock block = m_cells[col][row];
      if (null != block) {
        block.TutorialUnmask();
      }
    }
  }

  // End of the tutorial
  if (ETutorialStep.COUNT <= m_tutorialStep) {
    CApplication.TutorialComplete();
    m_tutorial = false;
  }
}

/// @fn BlockSpawn(int a_col, int a_row, int a_type, int a_color, ...)
/// Spawn a block.
/// @param a_type The special power Type.
/// @param a_color The block color.
/// @return The new block instance.
private CBlock BlockSpawn(int a_col, int a_row, float a_depth, int a_type, int a_color, bool a_fall, float a_speed) {
	CBlock block = m_blocks.AvailableFind();
	if (null != block) {
		// Specified color or random
		int color;
		if (0 <= a_color) {
			color = a_color;
		} else {
			color = Random.Range(0, CBlock.COLOR_COUNT);
		}

		// Relocating grid definition
		Vector3 positionNew = m_bottomLeft;
		positionNew.x += a_col;
		positionNew.y += a_row;
		positionNew.z += a_row;

		// Falling when relocated...
		Vector3 positionSpawn;
		if (a_fall) {
			positionSpawn = m_bottomLeft;
			positionSpawn.x += a_col;
			positionSpawn.y += ROW_COUNT;
			positionSpawn.z += a_depth;
		} else {
			positionSpawn = positionNew;
		}

		// Spawn with special power
		block.Spawn(a_type, color, positionSpawn, positionNew, a_fall, a_speed, m_bottomLeft.z + COL_COUNT);
	}
	return block;
}

/// @fn BlockRelocate(CBlock a_block, int a_col, int a_row)
/// Move a block
/// @param a_block The block to relocate.
/// @param a_col The column of destination.
/// @param a_row The row of destination.
private void BlockRelocate(CBlock a_block, int a_col, int a_row) {
	// Block being relocated are no longer valid for selection
	if (a_block.SelectedIs()) {
		CellsUnselect();
		m_selectionAllowed = false;
		m_blockSelected = null;
		m_selectionCount = 0;
		m_selectionColorFlag = CBlock.COLOR_FLAG_ALL;
	}

	// Move it
	Vector3 destination = m_bottomLeft;
	destination.x += a_col;
	destination.y += a_row;
	destination.z += a_row;
	a_block.Relocate(destination);
}

#endregion
#region Private state handler
//===============================================================================

/// @fn Fall(void)
/// @brief Empty place in grid with new blocks falling from top.
private void Fall() {
	// Just wait for them to fall...
	m_flag |= FLAG_FALLING;
}

/// @fn Relocate(void)
/// @brief Flush the grid and put new blocks from the top.
public void Relocate() {
	m_flag |= FLAG_RELOCATING;
}

/// @fn Recolor(void)
/// @brief Remove blocks to reground the grid and find a new playable selection.
private void Recolor() {
	CellsRecolor();

	// Wait for cells to recolor..
	m_flag |= FLAG_RECOLORING;
}

/// @fn Terminate(void)
/// @brief Remove useless blocks and play a visual effect.
public void Terminate() {
	// Oups...
	MessageRequest(CMessage.EType.NO_MORE_MOVE, true);

	CellsTerminate();
	m_flag |= FLAG_TERMINATING;
}

/// @fn Continue(void)
/// @brief Continue after a terminate action...
public void Continue() {
	CellsContinue();
	m_flag |= FLAG_CONTINUING;
}

/// @fn RestCheck(void)
/// @brief Check if the grid and the blocks are in idle state.
/// @return True when nothing is moving.
public bool RestCheck() {
	return FLAG_NONE == m_flag && CellsStateReachedWait(CBlock.EState.ANCHORED);
}

/// @fn DeadlockCheck(void)
/// @brief Check validity of the grid.
private void DeadlockCheck() {
	// Tell the player there is no moves left!
	if (!CellsPlayableCheck(true)) {
		Recolor();
	} else {
    CellsTutorialMask();
  }
}

#endregion
#region Private service
//===============================================================================

/// @fn PointsSpawn(int a_col, int a_row, int a_color, int a_points, float a_showDelay)
/// Add some points and display them.
private void PointsSpawn(int a_col, int a_row, int a_color, int a_points, float a_showDelay) {
	// Add score
	m_game.ScoreAdd(a_points);

	// The displayed result might be decorate to be more visible and visually enjoyable
	CPoints point = m_points.AvailableFind();
	if (null != point) {
		Vector3 pointPosition = m_bottomLeft;
		pointPosition.x += a_col;
		pointPosition.y += a_row;
		pointPosition.z -= 2;
		point.Spawn(pointPosition, a_color, a_points, m_pointsOrder++, a_showDelay);
	}
}

/// @fn MessageRequest(...)
/// Ask for a message display.
private void MessageRequest(CMessage.EType a_type, bool a_immediate) {
	if (a_type > m_messageNextType) {
		m_messageNextType = a_type;
		m_messageNextImmediate = a_immediate;
	}
}

/// @fn MessageNext(...)
/// Display expected message
private void MessageNext(bool a_immediate) {
	if (!m_message.ActivatedIs() && CMessage.EType.NONE != m_messageNextType && a_immediate == m_messageNextImmediate) {
		// Center position
		Vector3 position = m_bottomLeft;
		position.x += COL_COUNT / 2;
		position.y += ROW_COUNT_HALF;
		position.z -= 2;

		// Spawn next message
		m_message.Spawn(position, m_messageNextType);

		// Clean up
		m_messageNextType = CMessage.EType.NONE;
		m_messageNextImmediate = false;
	}
}

/// @fn MessageUpdate(void)
/// Update message.
private void MessageUpdate() {
	// Spawn with dependence
	MessageNext(true);

	// Terminating next message after active one termination if any...
	m_message.ExplicitUpdate();
}

/// @fn ExplosionSpawn(int a_col, int a_row, int a_color, CExplosion.EDirection a_direction, float a_length, int a_chainCount)
/// Spawn block explosion effect.
private void ExplosionSpawn(int a_col, int a_row, int a_color, CExplosion.EDirection a_direction, float a_length, int a_chainCount) {
	CExplosion explosion = m_explosions.AvailableFind();
	if (null != explosion) {
		Vector3 position = m_bottomLeft;
		position.x += a_col;
		position.y += a_row;
		position.z += COL_COUNT;
		explosion.Spawn(a_col, a_row, position, a_color, a_direction, a_length, a_chainCount);
	}
}

#endregion
#region Sounds
//===============================================================================

/// @fn SoundPlay
/// Play a sound panned according to the given column.
public static void SoundPlay(string a_name, float a_volume, float a_delay, int a_col) {
	CSoundManager manager = TManagerSingleton<CSoundManager>.Get();
	if (null != manager) {
		float pan = (a_col - COL_COUNT_HALF) / COL_COUNT_HALF;
		pan = Mathf.Clamp(pan, -SOUND_PAN_MAX, SOUND_PAN_MAX);

		manager.Play(a_name, a_volume, a_delay, pan);
	}
}

/// @fn SoundPlayChainOk
public static void SoundPlayChainOk(string a_color, float a_delay, int a_col) {
  SoundPlay("ChainOk" + a_color, DVolume.LOW, a_delay, a_col);
}

/// @fn SoundPlayChainLong
public static void SoundPlayChainLong(string a_color, float a_delay, int a_col) {
  SoundPlay("ChainLong" + a_color, DVolume.LOW, a_delay, a_col);
}

/// @fn SoundPlayChainBest
public static void SoundPlayChainBest(string a_color, float a_delay, int a_col) {
  SoundPlay("ChainBest" + a_color, DVolume.LOW, a_delay, a_col);
}

/// @fn SoundPlayChainExplode
public static void SoundPlayChainExplode(float a_delay, int a_col) {
  SoundPlay("ChainExplode", DVolume.MEDIUM, a_delay, a_col);
}
#endregion
////////////////////////////////////////////////////////////////////////////////
}
