/*
 * Maps region names to fixed integer codes 1 to 9; OTHER is 0 and NONE is -1, so the order of the
 * members does not follow their values.
 */
namespace Lambda {
	public enum AREAID {
		NONE = -1,
		HOKKAIDO = 1,
		TOHOKU = 2,
		KANTO = 3,
		KOSINETSU_HOKURIKU = 4,
		CHUBU = 5,
		KINKI = 6,
		CHUGOKU = 7,
		SIKOKU = 8,
		KYUSHU_OKINAWA = 9,
		OTHER = 0
	}
}
