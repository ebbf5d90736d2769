/*
 * Static helpers for integer-based 2D and 3D geometry and for array handling: growing, joining and
 * deduplicating arrays, angles, GCDs, lengths, line intersections, and reading bits and bytes.
 * Points and vectors are int arrays ordered (y, x) or (z, y, x), and lines are long triples (A, B,
 * C) meaning A*y + B*x + C = 0. getLineEquation_point_yx builds those triples and
 * getPointOfIntersection turns two of them into a homogeneous point (w, y*w, x*w), which the
 * segment crossing, perpendicular foot and on-line tests consume. Several vector helpers write
 * into an argument array and return that same array, so callers who need the input kept must pass
 * a copy. The class has no fields, so calls share no state.
 */
using System;


class QUABEREXLib {
    /// <summary>
    /// Returns n when it is positive and -n otherwise, so zero stays zero.
    /// </summary>
    public static long abs(long n) {
        long ret;
        if (n > 0) ret = n;
        else       ret = -n;

        return ret;
    }
    public static int abs(int n) {
        int ret;
        if (n > 0) ret = n;
        else       ret = -n;

        return ret;
    }


    /// <summary>
    /// Appends one value by building a new array one element longer; a null input yields a
    /// one-element array. Example: [1.5] plus 2 gives [1.5, 2].
    /// </summary>
    public static float[] arrayadd(float[] a, float v) {
        int i;
        float[] ret = null;

        i = 1;
        if (a != null)
            i += a.Length;
        
        ret = arrayresize(a, i);
        ret[i-1] = v;
        return ret;
    }

    /// <summary>
    /// Appends v0 and then v1 through two single-value appends, so two new arrays are allocated
    /// along the way.
    /// </summary>
    public static int[] arrayadd(int[] a, int v0, int v1) {
        int[] ret = null;

        ret = arrayadd(a, v0);
        ret = arrayadd(ret, v1);
        return ret;
    }

    public static int[] arrayadd(int[] a, int v) {
        int i;
        int[] ret = null;

        i = 1;
        if (a != null)
            i += a.Length;
        
        ret = arrayresize(a, i);
        ret[i-1] = v;
        return ret;
    }

    /// <summary>
    /// Joins a and b into a new array when both are non-null. If either is null the other is
    /// returned as the same array object, and two nulls give null.
    /// </summary>
    public static long[] arrayadd(long[] a, long[] b) {
        long[] ret;
        long[] ret2 = null;

        if (a == null) { 
            ret = b;
        } else {
            if (b == null) {
                ret = a;
            } else {
                // arrayresize places a at the front of a larger zero-filled array; b then fills
                // the tail starting at a.Length.
                ret2 = arrayresize(a, a.Length + b.Length);
                JSystem.arraycopy(b, 0, ret2, a.Length, b.Length);
                ret = ret2;
            }
        }
        return ret;
    }


    public static int[] arrayadd(int[] a, int[] b) {
        int[] ret;
        int[] ret2 = null;

        if (a == null) { 
            ret = b;
        } else {
            if (b == null) {
                ret = a;
            } else {
                ret2 = arrayresize(a, a.Length + b.Length);
                JSystem.arraycopy(b, 0, ret2, a.Length, b.Length);
                ret = ret2;
            }
        }
        return ret;
    }

    /// <summary>
    /// Builds a new array of the requested length filled with v, then copies the leading elements
    /// of src over it, so the result is truncated or padded. Example: src [1,2,3] with length 5 and
    /// v 9 gives [1,2,3,9,9], and with length 2 gives [1,2]. A null src gives an array holding only
    /// v.
    /// </summary>
    public static int[] arrayresize(int[] src, int length, int v) {
        int i;
        int[] dst = null;

        dst = new int[length];
        for(i = 0; i < length; i ++) dst[i] = v;

        if (src != null) {
          // Copies only as many elements as both arrays can hold, so neither array is read or
          // written past its end.
          if (length < src.Length) {
            JSystem.arraycopy(src, 0, dst, 0, length);
          } else {
            JSystem.arraycopy(src, 0, dst, 0, src.Length);
          }
        }
        return dst;
    }

    /// <summary>
    /// Zero-padded form of the resize above; the float, long, short and sbyte overloads repeat this
    /// same pair.
    /// </summary>
    public static int[] arrayresize(int[] src, int length) {
        int[] ret = arrayresize(src, length, 0);
        return ret;
    }

    public static float[] arrayresize(float[] src, int length, float v) {
        int i;
        float[] dst = null;

        dst = new float[length];

        for(i = 0; i < length; i ++) dst[i] = v;

        if (src != null) {
          if (length < src.Length) {
            JSystem.arraycopy(src, 0, dst, 0, length);
          } else {
            JSystem.arraycopy(src, 0, dst, 0, src.Length);
          }
        }
        return dst;
    }

    public static float[] arrayresize(float[] src, int length) {
        float[] ret = arrayresize(src, length, 0);
        return ret;
    }

    public static long[] arrayresize(long[] src, int length, long v) {
        int i;
        long[] dst = null;

        dst = new long[length];

        for(i = 0; i < length; i ++) dst[i] = v;

        if (src != null) {
          if (length < src.Length) {
            JSystem.arraycopy(src, 0, dst, 0, length);
          } else {
            JSystem.arraycopy(src, 0, dst, 0, src.Length);
          }
        }
        return dst;
    }

    public static long[] arrayresize(long[] src, int length) {
        long[] ret = arrayresize(src, length, 0);
        return ret;
    }

    /// <summary>
    /// The fill value arrives as int and is cast to short, so values outside the short range wrap;
    /// the sbyte overload below casts the same way.
    /// </summary>
    public static short[] arrayresize(short[] src, int length, int v) {
        int i;
        short[] dst = null;

        dst = new short[length];
        for(i = 0; i < length; i ++) dst[i] = (short)v;

        if (src != null) {
          if (length < src.Length) {
            JSystem.arraycopy(src, 0, dst, 0, length);
          } else {
            JSystem.arraycopy(src, 0, dst, 0, src.Length);
          }
        }
        return dst;
    }

    public static short[] arrayresize(short[] src, int length) {
        short[] ret = arrayresize(src, length, 0);
        return ret;
    }

// 1Byte
    public static sbyte[] arrayresize(sbyte[] src, int length, int v) {
        int i;
        sbyte[] dst = null;

        dst = new sbyte[length];
        for(i = 0; i < length; i ++) dst[i] = (sbyte)v;

        if (src != null) {
          if (length < src.Length) {
            JSystem.arraycopy(src, 0, dst, 0, length);
          } else {
            JSystem.arraycopy(src, 0, dst, 0, src.Length);
          }
        }
        return dst;
    }

    public static sbyte[] arrayresize(sbyte[] src, int length) {
        sbyte[] ret = arrayresize(src, length, 0);
        return ret;
    }

    /// <summary>
    /// Reverses a in place: a scratch copy keeps the original order while the loop writes element
    /// len-i-1 of the copy into position i. The array returned is a itself. Example: [1,2,3]
    /// becomes [3,2,1].
    /// </summary>
    public static int[] arrayreverse(int[] a) {
        int i, len;
        int[] ary = null;

        len = a.Length;

        ary = new int[len];
        JSystem.arraycopy(a, 0, ary, 0, len);

        for(i = (len-1); i >= 0; i--)
            a[i] = ary[len-i-1];
        
        return a;
    }

    /// <summary>
    /// Scales v to length l, with components rounded by sisyagonyu, and adds it into p, changing p
    /// in place; a null p or v gives null.
    /// </summary>
    public static int[] addVector(int[] p, int[] v, float l) {
        int[] r;
        if (p == null || v == null) return null;
        r = addVector(p, getVector_Len(v, l));
        return r;
    }

    public static int[] addVector(int[] p, int[] v, int l) {
        int[] r;
        if (p == null || v == null) return null;
        r = addVector(p, getVector_Len(v, (float)l));
        return r;
    }

    /// <summary>
    /// Adds v into p element by element and returns p itself; v must be at least as long as p.
    /// </summary>
    public static int[] addVector(int[] p, int[] v) {
        int i;
        for(i = 0; i < p.Length; i ++) {
            p[i] += v[i];
        }
        return p;
    }

    /// <summary>
    /// Scales v to length l without rounding into a new float array, then adds p into that array,
    /// so neither p nor v is changed.
    /// </summary>
    public static float[] addVector_f(int[] p, int[] v, float l) {
        float[] r;
        if (p == null || v == null) return null;
        r = addVector_f(p, getVector_Len_f(v, l));
        return r;
    }

    /// <summary>
    /// Here the float array v is the one changed: each p[i] is added into v[i], and v is returned.
    /// </summary>
    public static float[] addVector_f(int[] p, float[] v) {
        int i;
        for(i = 0; i < v.Length; i ++) {
            v[i] += (float)p[i];
        }
        return v;
    }

    /// <summary>
    /// Compares the directions of two vectors of at least three elements. Both are cloned before
    /// reduction, so the callers' arrays stay untouched. Returns 2 when the reduced vectors are
    /// equal, 1 when one is the negation of the other, and 0 otherwise. Example: [2,4,6] and
    /// [-1,-2,-3] reduce to [1,2,3] and [-1,-2,-3], giving 1.
    /// </summary>
    public static int compareVector(int[] a, int[] b) {
        int ret;

        a = reduction((int[])a.Clone());
        b = reduction((int[])b.Clone());

        if (a[0] == b[0] && a[1] == b[1] && a[2] == b[2]) {
            ret = 2;
        } else if (a[0] == -b[0] && a[1] == -b[1] && a[2] == -b[2]) {
            ret = 1;
        } else {
            ret = 0;
        }
        return ret;
    }

    /// <summary>
    /// Returns a followed by each b value not found in a, in b's order. Only a is searched, so a
    /// value repeated in b and absent from a is appended once per occurrence. The oversized buffer
    /// is trimmed to the used length at the end.
    /// </summary>
    public static int[] composeArray(int[] a, int[] b) {
        int i, index;
        int[] dst = null;

        dst = new int[a.Length + b.Length];
        JSystem.arraycopy(a, 0, dst, 0, a.Length);

        index = a.Length;
        for(i = 0; i < b.Length; i ++) {
            if (searchIndex(a, b[i]) == -1) {
                dst[index] = b[i];
                index ++;
            }
        }

        int[] ret = arrayresize(dst, index);
        return ret;
    }

    // src の重複を消す
    public static int[] eraseRepeat(int[] src) {
        int i, index;
        int[] dst = null;

        // Keeps the first occurrence of each value in order: dst fills a prefix of length index,
        // and each src value is searched only within that prefix. Example: [3,1,3,2,1] gives
        // [3,1,2].
        dst = new int[src.Length];

        index = 0;
        for(i = 0; i < src.Length; i ++) {
            if (searchIndex(dst, src[i], index) == -1) {
                dst[index] = src[i];
                index ++;
            }
        }

        int[] ret = arrayresize(dst, index);
        return ret;
    }


    /// <summary>
    /// Same deduplication over (y, x) pairs. src is read two at a time, so its length must be even,
    /// and a pair is kept only if that exact pair is not yet in the kept prefix.
    /// </summary>
    public static int[] eraseRepeat2(int[] src) {
        int i, index;
        int[] dst = null;
        int[] ret;

        if (src == null) return null;

        dst = new int[src.Length];

        index = 0;
        for(i = 0; i < src.Length; i += 2) {
            if (searchIndex2(dst, src[i], src[i+1], index) == -1) {
                dst[index] = src[i+0]; index ++;
                dst[index] = src[i+1]; index ++;
            }
        }
        ret = arrayresize(dst, index);
        return ret;
    }

    /// <summary>
    /// Extends this to tuples of n elements; src length must be a multiple of n, and searchIndexN
    /// compares the whole tuple at src[i] with each tuple already kept.
    /// </summary>
    public static int[] eraseRepeatN(int[] src, int n) {
        int i, j, index;
        int[] dst = null;

        dst = new int[src.Length];

        index = 0;
        for(i = 0; i < src.Length; i += n) {
            if (searchIndexN(dst, src, i, n, index) == -1) {
                for(j = 0; j < n; j ++) {
                    dst[index] = src[i+j];
                    index ++;
                }
            }
        }
        int[] ret = arrayresize(dst, index);
        return ret;
    }

    /// <summary>
    /// Collects values that occur at least cnt times and then deduplicates them, so each such value
    /// appears once, in order of first appearance. Example: [5,1,5,2,1,5] with cnt 2 gives [5,1].
    /// Each element recounts the whole array, so the cost grows with the square of the length.
    /// </summary>
    public static int[] getManyList(int[] src, int cnt) {
        int[] dst = null, ret;
        int i;
        dst = new int[0];
        for(i = 0; i < src.Length; i ++) {
            if (getCount(src, src[i]) >= cnt) 
                dst = arrayadd(dst, src[i]);
        }
        ret = eraseRepeat(dst);
        return ret;
    }


    public static int getCount(int[] a, int v) {
        int i;
        int cnt;

        cnt = 0;
        for(i = 0; i < a.Length; i ++) {
            if (a[i] == v) cnt ++;
        }
        return cnt;
    }

    /// <summary>
    /// Searches only the first s elements and returns the first matching index, or -1.
    /// </summary>
    public static int searchIndex(int[] a, int x, int s) {
        int i;
        for(i = 0; i < s; i ++) {
            if (a[i] == x) {
                return i;
            }
        }
        return -1;
    }

    public static int searchIndex(int[] a, int x) {
        int ret = searchIndex(a, x, a.Length);
        return ret;
    }

    /// <summary>
    /// Scans (y, x) pairs in the first s elements, stepping by two, and returns the even index of
    /// the matching pair, or -1.
    /// </summary>
    public static int searchIndex2(int[] a, int y, int x, int s) {
        int i;
        for(i = 0; i < s; i += 2) {
            if (a[i] == y && a[i+1] == x) {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Same pair search over the whole array, which is taken to hold complete pairs.
    /// </summary>
    public static int searchIndex2(int[] a, int y, int x) {
        int i;
        for(i = 0; i < a.Length; i += 2) {
            if (a[i] == y && a[i+1] == x) {
                return i;
            }
        }
        return -1;
    }

    public static int searchIndex4(int[] a, int x0, int x1, int x2, int x3, int s) {
        int i;
        for(i = 0; i < s; i += 4) {
            if (a[i] == x0 && a[i+1] == x1 && a[i+2] == x2 && a[i+3] == x3) {
                return i;
            }
        }
        return -1;
    }


    /// <summary>
    /// Compares the n elements of b starting at bi with each n-element block in the first s
    /// elements of a. The inner loop stops at the first mismatch and returns the block start only
    /// once the last element, j = n-1, has matched.
    /// </summary>
    public static int searchIndexN(int[] a, int[] b, int bi, int n, int s) {
        int i, j;

        for(i = 0; i < s; i += n) {
            for(j = 0; j < n; j ++) {
                if (a[i+j] != b[bi+j]) break;
                if ((j+1) == n) {
                    return i;
                }
            }
        }
        return -1;
    }


    /// <summary>
    /// Angle between two undirected lines, from 0 to 90: the circular difference is folded modulo
    /// 180 and then compared with its supplement. Example: 10 and 200 give a circular difference of
    /// 170, and min(170, 10) is 10.
    /// </summary>
    public static int diffAngle90(int a, int b) {
        int diff = diffAngle360(a, b) % 180;
        int ret = (diff<(180 - diff)) ? diff : (180 - diff);

        return ret;
    }

    /// <summary>
    /// Smallest circular difference between two angles taken to lie in 0 to 359: the plain
    /// difference is compared with the difference after adding 360 to the smaller angle. Example:
    /// 10 and 350 give 340 plainly and 20 after wrapping, so the result is 20.
    /// </summary>
    public static int diffAngle360(int a, int b) {
        int temp1, temp2, ret;

        temp1 = abs(a - b);
        if (a < b) 
            a += 360; 
        else 
            b += 360;

        temp2 = abs(a - b);

        ret = (temp1<temp2) ? temp1 : temp2;

        return ret;
    }

    public static float getAngle(int w, int v) {
        float ret = getAngle_f(w, v);

        return ret;
    }

    /// <summary>
    /// Direction from (y0, x0) to (y1, x1), taken from their difference vector.
    /// </summary>
    public static float getAngle(int y0, int x0, int y1, int x1) {
        float ret = getAngle(y1-y0, x1-x0);
        return ret;
    }
    /// <summary>
    /// Angle of the vector (w, v) from FastMath.atan2(v, w). A zero w returns 0 when v is positive
    /// and 180 otherwise, including when v is zero. A negative w has the vector negated before
    /// atan2, and 180 is added to that result.
    /// </summary>
    public static float getAngle_f(float w, float v) {
        float ret;

        if (w == 0) {
            if (v > 0) {
                ret = 0.0f;
            } else {
                ret = 180.0f; 
            }
        } else if (w < 0) {
            w = 0 - w;
            v = 0 - v;

            ret = (float)(FastMath.atan2(v, w) + 180.0);
        } else {
            ret = FastMath.atan2(v, w);
        }
        return ret;
    }

    /// <summary>
    /// Maps an angle to a sector index by adding 11 and scaling by 16/360 with integer division.
    /// Example: 0 gives 0, 12 gives 1, 348 gives 15, and 349 or more gives 16.
    /// </summary>
    public static int getAngle16from360(int d) {
        int ret = (d+11)*16/ 360;
        return ret;
    }

    
    /// <summary>
    /// Truncates the float angle to int; the zero vector yields -1.
    /// </summary>
    public static int getAngleYX360(int y, int x) {
        int retd;
        retd = (int)getAngleYX360f(y, x);
        return retd;
    }
    // 縦Y 横X  Xが前方向として、 時計回りに 0-360度、
    public static int getAngleYX360(int[] v) {
        int retd;
        retd = getAngleYX360(v[0], v[1]);
        return retd;
    }

    // 縦Y 横X  Xが前方向として、 時計回りに 0-360度
    public static float getAngleYX360f(float y, float x) {
        // A zero vector returns -1. Otherwise acos of x over the vector length is kept when y is
        // zero or more and replaced by 360 minus it when y is negative. The second zero check
        // catches components so small that their squares sum to zero in float.
        float retf;
        if (y == 0 && x == 0) {
            retf = (-1.0f);
        } else if ((y*y+x*x) == 0) {
            retf = (-1.0f);
        } else {
            float t;
            float t2;

            t = (float)((float)x/(double)sqrt_f((float)(y*y + x*x)));
            t2 = FastMath.acos(t);

            if (y >= 0) {
                retf = t2;
            } else {
                retf = (float)(360.0 - t2);
            }
        }
        return retf;
    }

    public static float getAngleYX360f(float[] v) {
        float retf;
        retf = getAngleYX360f(v[0], v[1]);
        return retf;
    }

    // 縦Y 横X  Xが前方向として、 時計回りに 0-360度
    public static float getAngleYX360f(int y, int x) {
        // Dividing y and x by their GCD first keeps y*y + x*x smaller, lowering the risk of int
        // overflow without changing the direction. Example: (6, 8) becomes (3, 4), length 5,
        // cosine 0.8.
        float retf;
        if (y == 0 && x == 0) {
            retf = (-1.0f);
        } else {
            int gcd;
            float t;
            float t2;

            gcd = getGCD(y, x);
            y = y / gcd;
            x = x / gcd;
            if ((y*y+x*x) == 0) {
                retf = (-1.0f);
            } else {
                t = (float)((float)x / (float)sqrt_f((float)(y*y + x*x)));
                t2 = FastMath.acos(t);

                if (y >= 0) {
                    retf = t2;
                } else {
                    retf = (float)(360.0 - t2);
                }
            }
        }

        return retf;
    }
    public static float getAngleYX360f(int[] v) {
        float retf;
        retf = getAngleYX360f(v[0], v[1]);
        return retf;
    }

    /// <summary>
    /// Midpoint of two points; integer division truncates toward zero.
    /// </summary>
    public static int[] getCenter(int[] a, int[] b) {
        int[] ret = null;
        ret = new int[2];
        ret[0] = (a[0]+b[0])/2;
        ret[1] = (a[1]+b[1])/2;

        return ret;
    }

    /// <summary>
    /// GCD of the first two elements, or of the first three when the array is longer; further
    /// elements are ignored.
    /// </summary>
    public static int getGCD(int[] a) {
        int gcd = getGCD(a[0], a[1]);
        int ret;

        if (a.Length == 2) ret = gcd;
        else               ret = getGCD(gcd, a[2]);

        return ret;
    }

    /// <summary>
    /// Works on absolute values. Zero with zero gives 1, so callers can always divide by the
    /// result, and zero with n gives n. Otherwise it subtracts repeatedly: each round replaces the
    /// pair with the smaller value and their difference, until the difference equals the smaller
    /// value. Example: 12 and 8 differ by 4, which is not 8, so the pair becomes 8 and 4; they
    /// differ by 4, which equals the smaller, so the result is 4.
    /// </summary>
    public static long getGCD(long a, long b) {
        long ret;

        a = abs(a);
        b = abs(b);

        if (a == 0) {
            if (b == 0) ret = 1;
            else        ret = b;
        } else if (b == 0) {
            ret = a;
        } else if (a == 1 || b == 1) {
            ret = 1;
        } else if (a == b) {
            ret = a;
        } else {
            long r;
            while (true) {
                r = getGCD_main(a, b);
                // A negative result from getGCD_main means another round is needed, and its
                // negation becomes the new b.
                if (r >= 0) break;
                a = (a<b) ? a : b;
                b = -r;
            }
            ret = r;
        }
        return ret;
    }

    public static int getGCD(int a, int b) {
        int ret = (int)getGCD((long)a, (long)b);
        return ret;
    }

    /// <summary>
    /// When the difference equals the smaller value, the larger is exactly twice the smaller, so
    /// the difference is returned as the GCD. Otherwise the negated difference tells the caller to
    /// continue.
    /// </summary>
    public static long getGCD_main(long a, long b) {
        long diff = abs(a - b);
        long min = (a<b) ? a : b;
        long ret;

        if (diff == min) ret = diff;
        else             ret = -diff;

        return ret;
    }

    /// <summary>
    /// Divides every element in place by the GCD of its first two or three elements and returns the
    /// same array. A zero last element then reduces the element before it to its sign, and the
    /// reverse. Example: [2,4,0] divides by 2 to [1,2,0], then becomes [1,1,0].
    /// </summary>
    public static int[] reduction(int[] a) {
        int i, len;
        int gcd = getGCD(a);

        len = a.Length;
        for(i = 0; i < len; i ++) {
            a[i] /= gcd;
        }
        if (a[len-1] == 0 && a[len-2] != 0) a[len-2] /= abs(a[len-2]);
        if (a[len-2] == 0 && a[len-1] != 0) a[len-1] /= abs(a[len-1]);

        return a;
    }

    /// <summary>
    /// Segment centred on (y, x) along (w, v): its ends are the centre plus and minus that
    /// direction scaled to length l, stored as y0, x0, y1, x1.
    /// </summary>
    public static int[] getLine_CenterVectorLen(int y, int x, int w, int v, int l) {
        int[] ret = null;
        int[] vec = null;

        vec = getVector_Len(w, v, l);
        ret = new int[4];
        ret[0] = y + vec[0];
        ret[1] = x + vec[1];
        ret[2] = y - vec[0];
        ret[3] = x - vec[1];

        return ret;
    }

    /// <summary>
    /// Passes the centred segment to getPolygon_LineD, giving the corners of a band of width d
    /// around it.
    /// </summary>
    public static int[] getPolygon_CenterVectorLenD(int y, int x, int w, int v, int l, int d) {
        int[] line = null;

        line = getLine_CenterVectorLen(y, x, w, v, l);
        int[] ret = getPolygon_LineD(line[0], line[1], line[2], line[3], d);
        return ret;
    }

    /// <summary>
    /// Four corners, as y, x pairs, of a band around the segment. Each offset is the square root of
    /// (component squared times d squared plus 2L) over 4L, with L the squared length, signed like
    /// that component. Example: (0,0) to (0,10) with d 4 gives a y offset of sqrt(4.5), truncated
    /// to 2, and an x offset of 0, so the corners are (-2,0), (2,0), (2,10), (-2,10). Coincident
    /// endpoints give null.
    /// </summary>
    public static int[] getPolygon_LineD(int y0, int x0, int y1, int x1, int d) {
        int[] ret = null;
        int dx, dy, dx2, dy2, d2, len2;

        ret = new int[8];
        dx = x1 - x0;
        dy = y1 - y0;
        dx2 = dx * dx;
        dy2 = dy * dy;
        d2 = d * d;
        len2 = dx2 + dy2;
        if (len2 == 0) return null;

        len2 = len2 * 2;
        dy = (int)(FastMath.sqrt(((float)dy2 * (float)d2 + (float)len2) / (float)(len2 * 2)) * (float)getSign(dy));
        dx = (int)(FastMath.sqrt(((float)dx2 * (float)d2 + (float)len2) / (float)(len2 * 2)) * (float)getSign(dx));

        ret[0] = y0 - dx;
        ret[1] = x0 + dy;
        ret[2] = y0 + dx;
        ret[3] = x0 - dy;
        ret[4] = y1 + dx;
        ret[5] = x1 - dy;
        ret[6] = y1 - dx;
        ret[7] = x1 + dy;

        return ret;
    }

    /// <summary>
    /// Scales v to length l and rounds each component half away from zero. Example: [3,4] with l 10
    /// gives [6,8].
    /// </summary>
    public static int[] getVector_Len(int[] v, float l) {
        int i;
        int[] ret = null;
        float len;

        ret = new int[v.Length];
        len = getLength_f(v);
        for(i = 0; i < v.Length; i ++) {
            ret[i] = sisyagonyu((float)v[i] * l / len);
        }
        return ret;
    }

    /// <summary>
    /// Each component is the square root of its squared share of l squared, signed like the input.
    /// Example: (3, 4) with l 10 gives 9*100/25 = 36 and 16*100/25 = 64, so (6, 8). The quotient is
    /// truncated to int before Math.sqrt.
    /// </summary>
    public static int[] getVector_Len(int y, int x, int l) {
        int[] ret = null;
        int len2;
        float l2;

        ret = new int[2];
        len2 = y*y + x*x;
        l2 = (float)l * (float)l;
        ret[0] = Math.sqrt((int)((float)(y*y) * l2 / (float)len2)) * getSign(y);
        ret[1] = Math.sqrt((int)((float)(x*x) * l2 / (float)len2)) * getSign(x);

        return ret;
    }

    public static float[] getVector_Len_f(int[] v, float l) {
        int i;
        float[] ret = null;
        float len;

        ret = new float[v.Length];
        len = getLength_f(v);
        for(i = 0; i < v.Length; i ++) {
            ret[i] = (float)v[i] * l / len;
        }
        return ret;
    }

    /// <summary>
    /// Rounds half away from zero: the cast truncates toward zero, then a remainder of 0.5 or more
    /// in size moves the result one step outward. Example: 2.5 gives 3, -2.5 gives -3, and 1.4
    /// gives 1.
    /// </summary>
    public static int sisyagonyu(float f) {
        int n = (int)f;
        int ret;

        if ((double)f - (float)n >= 0.5) {
            ret = n + 1;
        } else if ((double)f - (float)n <= -0.5) {
            ret = n - 1;
        } else {
            ret = n;
        }
        return ret;
    }

    /// <summary>
    /// Combines dz with the planar length, which getLength has already rounded to an integer.
    /// </summary>
    public static int getLength(int z0, int y0, int x0, int z1, int y1, int x1) {
        int ret;
        long dz, dyx;

        dz = z1 - z0;
        dyx = getLength(y0, x0, y1, x1);
        ret = sqrt_sqw(dz*dz + dyx*dyx);
        return ret;
    }

    /// <summary>
    /// Differences are widened to long before squaring, and sqrt_sqw handles sums beyond the int
    /// range.
    /// </summary>
    public static int getLength(int y0, int x0, int y1, int x1) {
        int ret;
        long dy, dx;

        dy = y1 - y0;
        dx = x1 - x0;
        ret = sqrt_sqw(dy*dy + dx*dx);
        return ret;
    }

    /// <summary>
    /// Length of v measured from an all-zero point of the same size.
    /// </summary>
    public static float getLength_f(int[] v) {
        int[] origin = null;

        origin = new int[v.Length];
        float ret = getLength_f(origin, v);
        return ret;
    }

    /// <summary>
    /// Two elements are read as (y, x); any other length is read as (z, y, x) from its first three
    /// elements, combining dz with the planar distance.
    /// </summary>
    public static float getLength_f(int[] a, int[] b) {
        int[] a2 = null, b2 = null;
        float ret;

        if (a.Length == 2) {
            float dy = a[0] - b[0];
            float dx = a[1] - b[1];
            ret = sqrt_f(dy*dy + dx*dx);
        } else {
            float dz, dyx;

            a2 = new int[2];
            b2 = new int[2];
            a2[0] = a[1];
            a2[1] = a[2];
            b2[0] = b[1];
            b2[1] = b[2];
            dz = a[0] - b[0];
            dyx = getLength_f(a2, b2);
            ret = sqrt_f(dz*dz + dyx*dyx);
        }
        return ret;
    }

    public static float getLength_f(int z0, int y0, int x0, int z1, int y1, int x1) {
        float dyx, ret;
        long dz;

        dz = z1 - z0;
        dyx = getLength_f(y0, x0, y1, x1);
        ret = sqrt_f((float)(dz*dz) + dyx*dyx);
        return ret;
    }

    public static float getLength_f(int y0, int x0, int y1, int x1) {
        float ret;
        long dy, dx;

        dy = y1 - y0;
        dx = x1 - x0;
        ret = sqrt_f(dy*dy + dx*dx);
        return ret;
    }

    public static int getSign(int n) {
        int ret;
        if (n > 0)      ret = 1;
        else if (n < 0) ret = -1;
        else            ret = 0;

        return ret;
    }

    /// <summary>
    /// Dot product of (y0, x0) and (y1, x1), in int arithmetic.
    /// </summary>
    public static int getInnerProduct(int y0, int x0, int y1, int x1) {
        int ret = y0*y1 + x0*x1;
        return ret;
    }

    /// <summary>
    /// Coefficients with A = x1-x0, B = y0-y1 and C = x0*y1 - x1*y0, computed in long, so both
    /// points satisfy the equation. A negative A negates all three, so A is never negative.
    /// Example: (0,0) and (2,4) give (4, -2, 0), meaning x = 2y.
    /// </summary>
    public static long[] getLineEquation_point_yx(int y0, int x0, int y1, int x1) {
        long[] ret = null;

        ret = new long[3];
        ret[0] = (long)x1 - (long)x0;
        ret[1] = (long)y0 - (long)y1;
        ret[2] = (long)x0 * (long)y1 - (long)x1 * (long)y0;
        if (ret[0] < 0) {
            ret[0] = -ret[0];
            ret[1] = -ret[1];
            ret[2] = -ret[2];
        }
        return ret;
    }

    /// <summary>
    /// Line through (y, x) whose coefficients on y and x are w and v; C is set so the point
    /// satisfies the equation.
    /// </summary>
    public static long[] getLineEquation_slant_yx(int y, int x, long w, long v) {
        long[] ret = null;

        ret = new long[3];
        ret[0] = w;
        ret[1] = v;
        ret[2] = -w*y - v*x;
        return ret;
    }

    /// <summary>
    /// Returns the signed numerator A*y + B*x + C and the denominator A*A + B*B of the
    /// point-to-line distance, which is the numerator over the square root of the denominator;
    /// computed in int.
    /// </summary>
    public static int[] getPerpendicularLength2(int y, int x, int[] a) {
        int[] ret = null;

        ret = new int[2];
        ret[0] = a[0]*y + a[1]*x + a[2];
        ret[1] = a[0]*a[0] + a[1]*a[1];
        return ret;
    }

    /// <summary>
    /// Intersection by the cross product of the two coefficient triples; the point is
    /// (ret[1]/ret[0], ret[2]/ret[0]). Parallel distinct lines give null, and identical lines give
    /// all zeros, so callers must still check ret[0]. Example: y = 0 as (1,0,0) and x = 3 as
    /// (0,1,-3) give (-1, 0, -3), which is the point (0, 3).
    /// </summary>
    public static long[] getPointOfIntersection(long[] a, long[] b) {
        long[] ret = null;

        ret = new long[3];
        ret[0] = a[1]*b[0] - a[0]*b[1];
        ret[1] = a[2]*b[1] - a[1]*b[2];
        ret[2] = a[0]*b[2] - a[2]*b[0];

        if (ret[0] == 0 && (ret[1] != 0 || ret[2] != 0)) return null;
        return ret;
    }

    /// <summary>
    /// Tests the segment (lfy, lfx)-(lty, ltx) against the rfy row, the rfx column, the rtx column
    /// and the rty row of the axis-aligned rectangle. Each hit appends a homogeneous triple, so the
    /// result holds three longs per crossing, or null when there is none.
    /// </summary>
    public static long[] getCrossOfRect(int rfy, int rfx, int rty, int rtx, int lfy, int lfx, int lty, int ltx) {
        long[] ret = null;

        ret = arrayadd(ret, getCrossOfSegment(rfy, rfx, rfy, rtx, lfy, lfx, lty, ltx));
        ret = arrayadd(ret, getCrossOfSegment(rfy, rfx, rty, rfx, lfy, lfx, lty, ltx));
        ret = arrayadd(ret, getCrossOfSegment(rfy, rtx, rty, rtx, lfy, lfx, lty, ltx));
        ret = arrayadd(ret, getCrossOfSegment(rty, rfx, rty, rtx, lfy, lfx, lty, ltx));
        return ret;
    }

    /// <summary>
    /// When the segments share an endpoint, that point is returned at once as (1, y, x). Otherwise
    /// the lines' intersection must lie within half a segment length of each segment's midpoint.
    /// Because the point is on both lines, this places it between each segment's ends, up to
    /// integer rounding of midpoint, radius and point. The triple returned is still homogeneous.
    /// </summary>
    public static long[] getCrossOfSegment(int fy0, int fx0, int ty0, int tx0, int fy1, int fx1, int ty1, int tx1) {
        long[] ret = null;
        long[] line0 = null, line1 = null, cross = null;
        int cy0, cx0, r0, cy1, cx1, r1, py, px;

        if (fy0 == fy1 && fx0 == fx1) {
            ret = new long[3];
            ret[0] = 1;
            ret[1] = fy0;
            ret[2] = fx0;
            return ret;
        }
        if (fy0 == ty1 && fx0 == tx1) {
            ret = new long[3];
            ret[0] = 1;
            ret[1] = fy0;
            ret[2] = fx0;
            return ret;
        }
        if (ty0 == fy1 && tx0 == fx1) {
            ret = new long[3];
            ret[0] = 1;
            ret[1] = ty0;
            ret[2] = tx0;
            return ret;
        }
        if (ty0 == ty1 && tx0 == tx1) {
            ret = new long[3];
            ret[0] = 1;
            ret[1] = ty0;
            ret[2] = tx0;
            return ret;
        }

        line0 = getLineEquation_point_yx(fy0, fx0, ty0, tx0);
        line1 = getLineEquation_point_yx(fy1, fx1, ty1, tx1);
        cross = getPointOfIntersection(line0, line1);
        if (cross == null) return null;

        cy0 = (fy0 + ty0) / 2;
        cx0 = (fx0 + tx0) / 2;
        r0 = getLength(cy0, cx0, fy0, fx0);
        cy1 = (fy1 + ty1) / 2;
        cx1 = (fx1 + tx1) / 2;
        r1 = getLength(cy1, cx1, fy1, fx1);

        // A zero weight here means the lines coincide, so there is no single point to divide out.
        if (cross[0] == 0) return null;

        py = (int)(cross[1] / cross[0]);
        px = (int)(cross[2] / cross[0]);
        if (isPointInCircle(py, px, cy0, cx0, r0) == 0) return null;
        if (isPointInCircle(py, px, cy1, cx1, r1) == 0) return null;

        return cross;
    }

    public static long[] getCrossOfSegment(int[] a0, int[] a1) {
        long[] ret = getCrossOfSegment(a0[0], a0[1], a0[2], a0[3], a1[0], a1[1], a1[2], a1[3]);
        return ret;
    }

    /// <summary>
    /// Number of decimal digits of the absolute value of n; 0 counts as one digit, and values of
    /// 100000000000 and above report 12. Example: -345 gives 3.
    /// </summary>
    public static int getKeta(long n) {
        int ret;

        if (n < 0) n = -n;

        if      (n < 10L)           ret = 1;
        else if (n < 100L)          ret = 2;
        else if (n < 1000L)         ret = 3;
        else if (n < 10000L)        ret = 4;
        else if (n < 100000L)       ret = 5;
        else if (n < 1000000L)      ret = 6;
        else if (n < 10000000L)     ret = 7;
        else if (n < 100000000L)    ret = 8;
        else if (n < 1000000000L)   ret = 9;
        else if (n < 10000000000L)  ret = 10;
        else if (n < 100000000000L) ret = 11;
        else                        ret = 12;

        return ret;
    }

    /// <summary>
    /// Builds lines from the origin to each vector end and reports 1 when their intersection weight
    /// is zero; a zero vector gives all-zero coefficients and so also reports 1.
    /// </summary>
    public static byte isParallel(int[] v0, int[] v1) {
        byte ret;
        long[] line0 = null, line1 = null;

        line0 = getLineEquation_point_yx(0, 0, v0[0], v0[1]);
        line1 = getLineEquation_point_yx(0, 0, v1[0], v1[1]);
        if (getPointOfIntersection(line0, line1)[0] == 0) ret = 1;
        else                                             ret = 0;

        return ret;
    }

    /// <summary>
    /// Inclusive test against the integer distance from getLength.
    /// </summary>
    public static byte isPointInCircle(int y, int x, int cy, int cx, int r) {
        byte ret;
        if (getLength(y, x, cy, cx) <= r) ret = 1;
        else                              ret = 0;

        return ret;
    }

    /// <summary>
    /// Foot of the perpendicular from p onto the line through f and t: the second line passes
    /// through p with coefficients (-B, A), which is perpendicular to (A, B). The result is a
    /// homogeneous triple.
    /// </summary>
    public static long[] getPointOfSlant(int[] p, int[] f, int[] t) {
        long[] line = null;
        long[] slant = null;

        line = getLineEquation_point_yx(f[0], f[1], t[0], t[1]);
        slant = getLineEquation_slant_yx(p[0], p[1], -line[1], line[0]);
        long[] ret = getPointOfIntersection(line, slant);
        return ret;
    }

    public static long[] getPointOfSlant_yx(int y, int x, int fy, int fx, int ty, int tx) {
        int[] p = null, f = null, t = null;

        p = new int[2];
        f = new int[2];
        t = new int[2];
        p[0] = y;
        p[1] = x;
        f[0] = fy;
        f[1] = fx;
        t[0] = ty;
        t[1] = tx;
        long[] ret = getPointOfSlant(p, f, t);
        return ret;
    }

    /// <summary>
    /// Inclusive bounds check on each of the p.Length axes, with f and t as opposite corners in
    /// either order. Example: p (2, 5) with f (4, 0) and t (0, 9) is inside.
    /// </summary>
    public static byte isPointInRectangle(int[] p, int[] f, int[] t) {
        int i;
        for(i = 0; i < p.Length; i ++) {
            int min = (f[i]<t[i]) ? f[i] : t[i];
            if (min > p[i]) return 0;
            int max = (f[i]>t[i]) ? f[i] : t[i];
            if (max < p[i]) return 0;
        }
        return 1;
    }

    public static byte isPointInRectangle_yx(int y, int x, int fy, int fx, int ty, int tx) {
        int[] p = null, f = null, t = null;

        p = new int[2];
        f = new int[2];
        t = new int[2];
        p[0] = y;
        p[1] = x;
        f[0] = fy;
        f[1] = fx;
        t[0] = ty;
        t[1] = tx;
        byte ret = isPointInRectangle(p, f, t);
        return ret;
    }

    public static byte isPointInRectangle_zyx(int z, int y, int x, int fz, int fy, int fx, int tz, int ty, int tx) {
        int[] p = null, f = null, t = null;

        p = new int[3];
        f = new int[3];
        t = new int[3];
        p[0] = z;
        p[1] = y;
        p[2] = x;
        f[0] = fz;
        f[1] = fy;
        f[2] = fx;
        t[0] = tz;
        t[1] = ty;
        t[2] = tx;
        byte ret = isPointInRectangle(p, f, t);
        return ret;
    }

    public static int getCrossPointVector2(int y, int x, int[] vyx, int idx) {
        int ret = getCrossPointVector2(y, x, vyx[idx], vyx[idx+1], vyx[idx+2], vyx[idx+3]);
        return ret;
    }

    /// <summary>
    /// Cross product of (t - f) and (p - f) in (y, x) order. Its sign gives the side of the
    /// directed edge, and zero means the point is on the edge's line. Example: f (0,0), t (0,10)
    /// and p (1,5) give 10*1 - 0*5 = 10.
    /// </summary>
    public static int getCrossPointVector2(int y, int x, int fy, int fx, int ty, int tx) {
        int ret = (tx - fx) * (y - fy) - (ty - fy) * (x - fx);
        return ret;
    }

    /// <summary>
    /// Takes len vertices stored as y, x pairs from idx. Every edge's cross product must share the
    /// sign of the first edge's, which holds inside a convex polygon of either winding. A zero on
    /// any edge returns 1 at once. The loop covers the edges starting at vertices 1 to len-2, and
    /// the closing edge from the last vertex back to the first is checked after it.
    /// </summary>
    public static byte isPointInPolygon(int y, int x, int[] pyx, int idx, int len) {
        int i;
        int first, cross, last;

        first = getCrossPointVector2(y, x, pyx, idx);
        if (first == 0) return 1;

        for(i = 1; i < (len-1); i ++) {
            cross = getCrossPointVector2(y, x, pyx, idx + i*2);
            if (cross == 0) return 1;
            if (first * cross < 0) return 0;
        }

        last = getCrossPointVector2(y, x, pyx[idx + len*2 - 2], pyx[idx + len*2 - 1], pyx[idx], pyx[idx+1]);
        if (first * last < 0) return 0;
        return 1;
    }

    /// <summary>
    /// Requires p to lie in the bounding box of f and t, then requires the perpendicular foot from
    /// p to that line to divide exactly to integers equal to p. The foot triple holds only y and x,
    /// so p must have two coordinates.
    /// </summary>
    public static byte isPointOnLine(int[] p, int[] f, int[] t) {
        long[] q = null;
        int i;

        if (isPointInRectangle(p, f, t) == 0) return 0;

        q = getPointOfSlant(p, f, t);
        if (q == null) return 0;

        for(i = 0; i < p.Length; i ++) {
            // Multiplying back tests that the division is exact, so a foot lying between integer
            // points is rejected.
            int v = (int)(q[i+1] / q[0]);
            if (q[0] * v != q[i+1]) return 0;
            if (p[i] != q[i+1] / q[0]) return 0;
        }
        return 1;
    }

    public static byte isPointOnLine_yx(int y, int x, int fy, int fx, int ty, int tx) {
        int[] p = null, f = null, t = null;

        p = new int[2];
        f = new int[2];
        t = new int[2];
        p[0] = y;
        p[1] = x;
        f[0] = fy;
        f[1] = fx;
        t[0] = ty;
        t[1] = tx;
        byte ret = isPointOnLine(p, f, t);
        return ret;
    }

    /// <summary>
    /// Int-only distance; unlike getLength, the squares are not widened to long.
    /// </summary>
    public static int lengthYX(int fy, int fx, int ty, int tx) {
        int ret, dy, dx;

        dy = fy - ty;
        dx = fx - tx;
        ret = sqrt_sqw(dy*dy + dx*dx);
        return ret;
    }

    public static float lengthYX_f(int fy, int fx, int ty, int tx) {
        float ret;
        int dy, dx;

        dy = fy - ty;
        dx = fx - tx;
        ret = sqrt_f(dy*dy + dx*dx);
        return ret;
    }

    /// <summary>
    /// Length of a zero-terminated string in a starting at off, capped by len and by the end of the
    /// array. Example: bytes 65, 66, 0 from offset 0 with len 10 give 2.
    /// </summary>
    public static int m_strlen(sbyte[] a, int off, int len) {
        int i;
        for(i = 0; (off+i) < a.Length && i < len; i ++) {
            if (a[off+i] == 0) return i;
        }
        return i;
    }

    /// <summary>
    /// Subtracts v1 from v0 in place and returns v0; the int overload below does the same.
    /// </summary>
    public static float[] subVector(float[] v0, float[] v1) {
        int i;
        for(i = 0; i < v0.Length; i ++) {
            v0[i] -= v1[i];
        }
        return v0;
    }

    public static int[] subVector(int[] v0, int[] v1) {
        int i;
        for(i = 0; i < v0.Length; i ++) {
            v0[i] -= v1[i];
        }
        return v0;
    }

    /// <summary>
    /// Values below 2^30 go straight to Math.sqrt as int. Larger values are divided by 2^30, rooted
    /// in float and multiplied by 2^15, the square root of 2^30. Example: 2^32 gives sqrt(4) *
    /// 32768 = 65536.
    /// </summary>
    public static int sqrt_sqw(long a) {
        int ret;
        if (a < 1073741824L) {
            ret = Math.sqrt((int)a);
        } else {
            ret = (int)(sqrt_f((float)((float)a / 1073741824.0)) * 32768.0);
        }
        return ret;
    }

    public static float sqrt_f(float f) {
        float ret = FastMath.sqrt(f);
        return ret;
    }

    /// <summary>
    /// Bit n counts upward from the lowest bit of byte 0: byte n/8, bit n%8. Out-of-range n gives
    /// -1. Example: n 9 reads bit 1 of byte 1.
    /// </summary>
    public static int toBitFromASB(sbyte[] asb, int n) {
        int ret;
        if ((asb.Length * 8) <= n || n < 0) {
            ret = -1;
        } else {
            ret = toBitFromSBYTE(asb[n/8], n%8);
        }
        return ret;
    }

    /// <summary>
    /// Masks the unsigned byte with 1 &lt;&lt; n and divides by the mask, leaving 0 or 1. Example:
    /// -128, unsigned 128, with n 7 gives 1.
    /// </summary>
    public static int toBitFromSBYTE(sbyte sb, int n) {
        n = 1 << n;
        int ret = (toUnsigned(sb) & n) / n;
        return ret;
    }

    /// <summary>
    /// Copies at most len bytes of the string's getBytes result into sba at idx and returns the
    /// number copied.
    /// </summary>
    public static int toByteAry(sbyte[] sba, int idx, J_String s, int len) {
        sbyte[] bytes = null;

        bytes = s.getBytes();
        len = (len<bytes.Length) ? len : bytes.Length;
        JSystem.arraycopy(bytes, 0, sba, idx, len);
        return len;
    }

    /// <summary>
    /// Writes a terminating zero only when fewer than len bytes were copied and the position is
    /// inside sba, so a string that fills len exactly gets no terminator. Returns sba itself.
    /// </summary>
    public static sbyte[] toByteAryNull(sbyte[] sba, int idx, J_String s, int len) {
        int n;
        J_String str = new J_String(s);

        n = toByteAry(sba, idx, str, len);
        if (n < len && (idx + n) < sba.Length) sba[idx + n] = 0;
        return sba;
    }

    /// <summary>
    /// Maps -128 to -1 onto 128 to 255 and leaves other values unchanged. Example: -1 gives 255.
    /// </summary>
    public static int toUnsigned(sbyte sb) {
        int ret = sb;
        if (sb < 0) ret = sb + 256;
        return ret;
    }
}
