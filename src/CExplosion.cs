/*
 * Draws a colored track that grows out from a grid cell and then fades out. For line directions,
 * it also moves a trigger point across the grid that sets off special cells as it passes them.
 * Spawn uses the direction to pick the sprite, speed, target lengths, rotation and scale axes, and
 * places the trigger half a cell from the origin. ExplicitUpdate then runs two states: IN grows
 * the brush and moves the trigger each tick, and OUT fades the alpha before deactivating. The
 * chain count is passed to CellSpecialExplode, replaced by its result, and also offsets the
 * brush's draw order.
 */
using UnityEngine;

public class CExplosion : AActor {
	
	/// <summary>
	/// Values below 4 are the line directions and the half squares come before value 9. Spawn,
	/// ExplicitUpdate and OnDrawGizmos compare the cast values, so the member order must stay as it
	/// is.
	/// </summary>
	public enum EDirection {
		LINE_HALF_RIGHT, LINE_HALF_UP, LINE_HALF_DOWN, LINE_HALF_LEFT,
		SQUARE_FULL,
		SQUARE_HALF_RIGHT, SQUARE_HALF_UP, SQUARE_HALF_LEFT, SQUARE_HALF_DOWN,
		SQUARE_QUARTER_UP_RIGHT, SQUARE_QUARTER_UP_LEFT, SQUARE_QUARTER_DOWN_LEFT, SQUARE_QUARTER_DOWN_RIGHT
	}
	
	private enum EState {
		IN, OUT
	}
	
	private static Sprite s_spriteLine = null;
	private static Sprite s_spriteSquareFull;
	private static Sprite s_spriteSquareHalf;
	private static Sprite s_spriteSquareQuarter;
	
	/// <summary>
	/// Each value is how many cells one sprite's texture spans, and the grown length is divided by
	/// it. For example, a line grown 2.5 units with a texture length of 5 gets an x scale of 0.5.
	/// </summary>
	private const int BRUSH_TEXTURE_LENGTH_LINE = 5;
	private const int BRUSH_TEXTURE_LENGTH_SQUARE_FULL = 2;
	private const int BRUSH_TEXTURE_LENGTH_SQUARE_HALF = 2;
	private const int BRUSH_TEXTURE_LENGTH_SQUARE_QUARTER = 1;
	
	private const float BRUSH_TEXTURE_OVERFLOW = 0.04f;
	private const float ALPHA = 0.4f;
	private const float SPEED_LINE = 10f;
	private const float SPEED_SQUARE = 16f;
	
	private const float OUT_DURATION = 0.39999998f;
	
	//--------------------------------------------------
	
	public static void ResourcesFind() {
		CGameManager l_manager = TManagerSingleton<CGameManager>.Get();
		CAtlas atlasCore = l_manager.AtlasGet();
		// Line
		s_spriteLine = atlasCore.SpriteFind("BrushTrack");
		// Square
		s_spriteSquareFull = atlasCore.SpriteFind("BrushTrackSquare");
		s_spriteSquareHalf = atlasCore.SpriteFind("BrushTrackSquareHalf");
		s_spriteSquareQuarter = atlasCore.SpriteFind("BrushTrackSquareQuarter");
	}
	
	//--------------------------------------------------
	
	private CGameManager m_game;
	private CGrid m_grid;
	
	private CTime m_stateTime = new CTime();
	private EState m_state;
	private CSprite m_brush;
	private int m_brushTextureLength = 1;
	/// <summary>
	/// m_length caps the visible growth. m_lengthOpposite caps a second counter that grows at the
	/// same rate and only decides when the IN state ends.
	/// </summary>
	private float m_brushScale;
	private float m_brushScaleOpposite;
	private float m_length = 1f;
	private float m_lengthOpposite = 1f;
	/// <summary>
	/// These are the axes that stretch with growth. m_scaleAxisFixed is their complement and stays
	/// at 1, so a line stretches only along x while squares stretch along x and y.
	/// </summary>
	private Vector3 m_scaleAxis = Vector3.zero;
	private Vector3 m_scaleAxisFixed = Vector3.zero;
	private EDirection m_direction;
	private int m_color;
	private int m_chainCount;
	private float m_speed = SPEED_LINE;
	/// <summary>
	/// The trigger position is in fractional grid units and is rounded to a cell whenever it
	/// explodes or is drawn.
	/// </summary>
	private float m_triggerCol = -1f;
	private float m_triggerRow = -1f;
	
	public void Spawn(
			int a_col, int a_row,
			Vector3 a_position,
			int a_color,
			EDirection a_direction,
			float a_length,
			int a_chainCount) {
		m_transform = transform;
		// Track
		m_speed = SPEED_SQUARE;
		// Line example: a_length 2 gives m_length 2.54 and m_lengthOpposite 7 - 2 - 0.5 + 0.04 =
		// 4.54. With a_length 3, both come to 3.54.
		m_length = a_length + 0.5f + BRUSH_TEXTURE_OVERFLOW;
		if ((int) a_direction < 4) {
			m_speed = SPEED_LINE;
			m_lengthOpposite = (9 - 2) - a_length - 0.5f + BRUSH_TEXTURE_OVERFLOW;
			m_brushTextureLength = BRUSH_TEXTURE_LENGTH_LINE;
			m_brush.SpriteSet(s_spriteLine);
		} else if (a_direction == EDirection.SQUARE_FULL) {
			// Squares add another half cell and use one length for both counters, so their IN
			// state ends exactly when the brush stops growing.
			m_length += 0.5f;
			m_lengthOpposite = m_length;
			m_brushTextureLength = BRUSH_TEXTURE_LENGTH_SQUARE_FULL;
			m_brush.SpriteSet(s_spriteSquareFull);
		} else if ((int) a_direction < 9) {
			m_length += 0.5f;
			m_lengthOpposite = m_length;
			m_brushTextureLength = BRUSH_TEXTURE_LENGTH_SQUARE_HALF;
			m_brush.SpriteSet(s_spriteSquareHalf);
		} else {
			m_length += 0.5f;
			m_lengthOpposite = m_length;
			m_brushTextureLength = BRUSH_TEXTURE_LENGTH_SQUARE_QUARTER;
			m_brush.SpriteSet(s_spriteSquareQuarter);
		}
		// The draw order is offset by the chain count, so explosions with different chain counts
		// sort apart.
		m_brush.OrderSet((int)DSprite.EOrder.EXPLOSION + a_chainCount);
		m_brush.ColorSet(CBlock.SpriteColorGet(a_color));
		m_brush.AlphaSet(ALPHA);
		// The brush starts at zero scale, and ExplicitUpdate grows it from there.
		m_brush.ScaleSet(0f);
		m_brush.Rotate(CMath.ANGLE_0);
		Vector3 l_brushAxis = Vector3.zero;
		m_scaleAxis = Vector3.zero;
		m_scaleAxis.x = 1f;
		m_brushScale = 0f;
		m_brushScaleOpposite = 0f;
		switch (a_direction) {
			case EDirection.LINE_HALF_RIGHT: break;
			case EDirection.LINE_HALF_UP: m_brush.Rotate(CMath.ANGLE_90); break;
			case EDirection.LINE_HALF_LEFT: m_brush.Rotate(CMath.ANGLE_180); break;
			case EDirection.LINE_HALF_DOWN: m_brush.Rotate(CMath.ANGLE_270); break;
			case EDirection.SQUARE_FULL: m_scaleAxis.y = 1f; break;
			// Half and quarter squares shift the brush half a cell inside the actor, against their
			// growth direction. For example, SQUARE_HALF_RIGHT places it at x = -0.5.
			case EDirection.SQUARE_HALF_RIGHT: l_brushAxis.x = -.5f; m_scaleAxis.y = 1f; break;
			case EDirection.SQUARE_HALF_UP: l_brushAxis.y = -.5f; m_scaleAxis.y = 1f; m_brush.Rotate(CMath.ANGLE_90); break;
			case EDirection.SQUARE_HALF_LEFT: l_brushAxis.x = .5f; m_scaleAxis.y = 1f; m_brush.Rotate(CMath.ANGLE_180); break;
			case EDirection.SQUARE_HALF_DOWN: l_brushAxis.y = .5f; m_scaleAxis.y = 1f; m_brush.Rotate(CMath.ANGLE_270); break;
			case EDirection.SQUARE_QUARTER_UP_RIGHT: l_brushAxis.x = -.5f; l_brushAxis.y = -.5f; m_scaleAxis.y = 1f; break;
			case EDirection.SQUARE_QUARTER_UP_LEFT: l_brushAxis.x = .5f; l_brushAxis.y = -.5f; m_scaleAxis.y = 1f; m_brush.Rotate(CMath.ANGLE_90); break;
			case EDirection.SQUARE_QUARTER_DOWN_LEFT: l_brushAxis.x = .5f; l_brushAxis.y = .5f; m_scaleAxis.y = 1f; m_brush.Rotate(CMath.ANGLE_180); break;
			case EDirection.SQUARE_QUARTER_DOWN_RIGHT: l_brushAxis.x = -.5f; l_brushAxis.y = .5f; m_scaleAxis.y = 1f; m_brush.Rotate(CMath.ANGLE_270); break;
		}
		m_transform.position = a_position;
		m_brush.transform.localPosition = l_brushAxis;
		m_scaleAxisFixed = Vector3.one - m_scaleAxis;
		m_color = a_color;
		m_direction = a_direction;
		m_chainCount = a_chainCount;
		m_triggerCol = a_col;
		m_triggerRow = a_row;
		// Line triggers start half a cell from the origin along the travel direction. For example,
		// LINE_HALF_UP from row 4 starts at row 4.5.
		if (m_direction == EDirection.LINE_HALF_DOWN || m_direction == EDirection.LINE_HALF_UP) {
			m_triggerRow += m_direction == EDirection.LINE_HALF_UP ? 0.5f : -0.5f;
		} else if (m_direction == EDirection.LINE_HALF_LEFT || m_direction == EDirection.LINE_HALF_RIGHT) {
			m_triggerCol += m_direction == EDirection.LINE_HALF_RIGHT ? 0.5f : -0.5f;
		}
		// Run..
		Activate();
		// StateChange also clears m_stateTime, so the later OUT fade measures time from zero.
		StateChange(EState.IN);		
	}
	
	//--------------------------------------------------
	
	protected override void Awake() {
		// Parent
		base.Awake();
		m_game = TManagerSingleton<CGameManager>.Get();
		m_grid = TSingleton<CGrid>.Get();
		// The brush is a child sprite of this actor, created once here and reconfigured by every
		// Spawn.
		m_brush = AManager.Instantiate<CSprite>(m_game.m_spritePrefab, m_transform, m_transform.position);
	}
	
	public override void ExplicitUpdate() {
		switch (m_state) {
			case EState.IN: {
				// Both counters advance by the same step, so they stay equal until the smaller cap
				// clamps one of them.
				float s = m_speed * CTime.UPDATE_DURATION;
				m_brushScale += s;
				m_brushScale = Mathf.Min(m_brushScale, m_length);
				m_brushScaleOpposite += s;
				m_brushScaleOpposite = Mathf.Min(m_brushScaleOpposite, m_lengthOpposite);
				m_brush.ScaleSet(m_scaleAxis * (m_brushScale / m_brushTextureLength) + m_scaleAxisFixed);
				// Only lines move the trigger, and it keeps moving for the whole IN state, even
				// after the visible brush has stopped growing.
				if ((int) m_direction < 4) {
					bool l_axisRow = m_direction == EDirection.LINE_HALF_DOWN || m_direction == EDirection.LINE_HALF_UP;
					if (l_axisRow) {
						m_triggerRow += m_direction == EDirection.LINE_HALF_UP ? s : -s;
					} else {
						m_triggerCol += m_direction == EDirection.LINE_HALF_RIGHT ? s : -s;
					}
					// The returned chain count replaces the stored one, so the next cell this
					// track explodes carries the chain on.
					m_chainCount = m_grid.CellSpecialExplode(Mathf.RoundToInt(m_triggerCol), Mathf.RoundToInt(m_triggerRow), m_color, m_chainCount, 0f);
				}
				// The state ends when the larger cap is reached. With m_length 2.54 and
				// m_lengthOpposite 4.54, the brush stops at 2.54, but the trigger keeps moving
				// until the opposite counter reaches 4.54.
				bool l_inDone = (m_brushScale > m_brushScaleOpposite) ? m_brushScale >= m_length : m_brushScaleOpposite >= m_lengthOpposite;
				if (l_inDone) {
					StateChange(EState.OUT);
					// Returning here skips m_stateTime.Update, so the OUT state starts from the
					// freshly cleared time.
					return;
				}
				break;
			}
			case EState.OUT: {
				if (m_stateTime.LowerIs(OUT_DURATION)) {
					// Alpha is interpolated from ALPHA toward 0 by the fraction of OUT_DURATION
					// that has passed.
					float l_normalize = CMath.Normalize(m_stateTime.Get(), OUT_DURATION);
					float l_alpha = CMath.Interpolate(l_normalize, ALPHA, 0f);
					m_brush.AlphaSet(l_alpha);
				} else {
					Deactivate();
					return;
				}
				break;
			}
		}
		m_stateTime.Update();
	}
	
	private void StateChange(EState a_state) {
		m_state = a_state;
		m_stateTime.Clear();
	}
	
	protected override void OnDrawGizmos() {
		// Line
		if ((int) m_direction < 4) {
			// Marks the current trigger cell in red while it lies inside the grid and in green
			// outside it.
			int l_col = Mathf.RoundToInt(m_triggerCol);
			int l_row = Mathf.RoundToInt(m_triggerRow);
			Gizmos.color = Color.green;
			if (l_col >= 0 && l_col < CGrid.COL_COUNT
				&& l_row >= 0 && l_row < CGrid.ROW_COUNT) {
				Gizmos.color = Color.red;
			}
			Vector3 p = TSingleton<CGrid>.Get().BottomLeftGet();
			p.x += l_col;
			p.y += l_row;
			Gizmos.DrawWireSphere(p, .2f);
		}
	}
	
}
