/*
 * Encodes and decodes strings with a position-dependent substitution over a fixed alphabet of 73
 * characters. The constructor fills charList first and then cuts a long literal into rows of that
 * same length in codeList, so each alphabet character selects one row. crypteString looks up each
 * input character's alphabet index, adds its position, wraps the sum to the row length and takes
 * that slot of the selected row. decrypteString reads the row-selecting character from the first
 * character of its input and undoes the shift. getRandomAlgoChar supplies such a selector, and
 * decrypteString only reverses crypteString when that selector precedes the cipher text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyneRex.CoreShared.Common
{
	public class CrypteCode
	{

		/// <summary>
		/// Cipher rows cut from the literal in setListChar; the row at position n belongs to
		/// charList[n], and every row has charList.Count characters.
		/// </summary>
		private List<string> codeList;
		/// <summary>
		/// The alphabet in ascending code order: '*' to '&gt;' at indices 0 to 20, 'A' to 'Z' at 21
		/// to 46, 'a' to 'z' at 47 to 72; these indices are what both directions shift.
		/// </summary>
		private List<char> charList = new List<char>();
		public CrypteCode()
		{

			string str = "";

			// Codes 42 to 122 give 81 candidates; the skip below drops 63 and 64 ('?' and '@') and
			// 91 to 96 ('[' to '`'), leaving 73.
			for (int i = 42; i <= 122; i++)
			{
				if (i > 62 && i < 65 || i > 90 && i < 97)
					continue;

				charList.Add(Convert.ToChar(i));
				str = str + Convert.ToChar(i);

			}


			// Must run after charList is filled, because the row length is taken from
			// charList.Count.
			setListChar();


		}

		private void setListChar()
		{
			// Rows are consecutive slices of this literal; its length must be a multiple of
			// charList.Count, or Substring throws on a shorter last slice.
			string str = @"0EoHFK<lL4R2:eWIDy+*wScGxT-,B6mOUiY1Qfgp.PuN8>3sM;ZdtVvhjJAr=7a9X/nk5bzqCEp9vhrXlqR>MLuwmDGAYPFaO14=JWi3T8*fVCkdS5jnoHs/,NexzKg7y0QZ<B.2-;c6I:Ubt+ILZEdaRo2>l-rxC1:bJKmt*9FQ/f6Mw03.Pg,;4jnHv5WYq8i+=u7NkVTS<DeyhpOczXGUABsugBU2PyC;cRnQM,ia<Imv36WJ1tAL7DFS.lhrp8=VZO0+T5/q:EKoYxkbf-zXes*G9HNj>wd4xCe*,=qEQK+JtTNzPSOY7bU<dHfWym/p:3LlR6XF05hD2;s4-VZA>uIGoaMji9Bnc.1v8rkgw*t3Lu+iDh6OxAUn<EgSGN2pzmbFjRIkH/75r8WsVYdfT1,P9;ca4eBov-:Q>ZylCJ.w0Kq=XMGXAp4zuEf-<M>r,:/cxTW.UVJy3gvCeZPSjRHKbaq5tDQ0wBklL;8Os7*hF2n6IN=iod+9mY1J7e>-hpFykf*ZuLOst,BnRq;U<lwNrG3AXIY0izcEa/TVjQCx.b6Wv9g8=PSmdM+5DH1:o42KvNHPQY=p04MkDL31CW-hzl.bfudTmgnFeZoatI5<7*Vi8c+J/:wXK9R6GrqSxU,AB2;sjE>yOMk0dwNgE9R8V,yofh4/25+>xmUT;1S<c7i:ljAHuzDCraXIO6J*=FPpQZ3tLvYGeKbWBs-qn.PFQ2q:aGN<e3K*=yXJ4sIVZgzo>Lc1u7vjnmDSb,OlB/iC+TEY8.fp5xkr0-w;dHMR9W6UhAt+b8EC20rYaLu3SwXz*9ARjh,4P7.svFOIl<p>BncG5x=JHNWUiMZQyD:q1;mt-oeTkV6K/fgd/<Wj9pyqnFsMNTCmk:7,g=0cBhr>LS*z4ltxiR5adV.IE+1QY-UJoGef6uKHwXA8Dv;PZ3b2OmN=27OtH9Lz-,C.hR1VEAwuXIpD3UP0ra5iSy4/*FjQf;gnekMqJoZxlTbc<6dsW>+GvBKY8:q.cR0:lIM6OZJDNyABX-UP=;a3+G/,rSL8VejWQ5sCfw9bYoxm2EF*KdtTzv7g>hH1<iup4nkHEGiS/;tWR8K1q4ZhwXMcfJYdmux=n5aj3kPF0QeNL-*l>po+s7b,:OVyg2U9AIrBDTz.C6v<tZ/xzvbGcps6hDk83QUlfrRuaEYMNSKq250P<id:=jT.97-g1yB4XIew*,AL>;m+JCFWOHoVnw:NHreVGvYIh3F9OzkbW,JuZtdKl18<Ly7mcs2.CnBiA;xgf=4Q+5o/R>jM0Da6XPqUpES-T*NS6YDW,t/*7Tpwv2JKf+:e5-1IGPQ3hkLC=mosBzbdMUqr9lHFcVx0AjE8Zy<aR.OX4in;>ugQ2V,<EvsChZ0:yGH=cjlM5Of;b-dzaJ96FrpN8X/4AUktYoqTWuIBLi>engP13xR7.wm*DS+KFR-;+McL7AfnUlqgTx5WJpzvd=uw1bs69Z0KmH3VYD/Gjkt.,SX:>OhNI2PiEe<C8Qoya4r*BuH4qF.ztSGo3WCvVji:elRMy*8Ohs5-xId6UBLZ>w9gbDKr0A+,TN2EJn7k;X<pP=mac/Q1YfxySA<kquh1EbwFClX-=P0.ma8O:,QigR9opc*n+KNezvH7V5T>;JsMdr3f2YLjD/BZI4UWtG6*Vwg7Skv-om=EJe0OAFBHW6KLny<.IU/,sYld9Ga1D4:X+N>qcTPQz8bRhCZjfup5t3Mxr;2iSqZwXI9K4:V,-vLgtsFdOkBfNHmu>5p=GroiMnP1hTY8*lW3jUJc/2<bDyA0Q7.z;Ca+6eERxVL-GS74NJx,aKzovi5MPj>dHfgT3rmYp9wUt2;n=B1lQ.ZC:+uhbORe<kIXqFyDE0/8A6sc*WlG,Q.uYMbaIH=7p8xDfC1jJvd43FcqBR;9/LS-Zz+wWhEPmN*>y:oek026rsiKgXAt<5OUnVTpxJuvZOKqDnyX79IhTe/B8cVmGlR4H,*.<jL1Nt3UQdrC:FM6W50>+=fEo-bszAYPwkSai;2gJpRV>=qy;O0CgkEB-No:ix7b4HMP+s5lAGnXYSLrt<K3zmQTWvUFDcf8aj6we1u/.2*IhdZ9,yfX8as7MYUAbkCI5B>uK2higL<+Dq=;VPJte-SxQ130ZWRNcp:vnd4E6*wmFroO9/j.HTl,zGQ+DK2lbyiw-LNq5mfuvj=to/Rskp41UehF:Yn830xHWT.CcMgG*<BIPO7>r9dXaS;6J,ZEzVAW82Au>Mz<NyU9tsDKJ-GlrXPvRBH6C0oTYcq4piE*V+37n5dFxS.=;QfegIOw,jm:/1hZLabkdFu3fj:zhsvYx+bk1p6qCo;lB/ZmDNQw0S,2MVKT.W=P>HOacJtn5-8e7*gR4GXAEyUIrL9<iAoJ8y3ORGiZWIa:v6z>p+2/YmC-xfUM=1jkDc.HQt,79unBg;<V4l0FEhqPd5TrsLNXbwe*KStBs<:Qe*zWCOn8g.D1MkcHvGATF/2Z>Y3rUVoP7ElN+ia9xpdq0JL46XKbyh-fu=;jIwS,5mRN7*tW4.SGgRouknwTxMv02IFYJsrq+DB>yUa;Od,1=e/8lpjz:KbVZcAXL9365QEC<fmH-hPi-/3UwiI+gne8yFulmjT4MpvJrDOdbEL6P,WhcQ:ZA1GCfNzt9Vk.a<>50XSK;Y7B=oqxR*2HsXw87BHhR0utQ,r-c2bd>pULO:D1eWoYyi3as<TjGZx4gA5*zM+9Jvnq.KVml=6kCEfPS;/IFN=*1dNQs-yR2znUu/,+oxiCYtmh6wMK:fPA5<3HrI0l;T.GL8DqvX7OSpJ>ebFjWVBEacZgk94rMVhep2RUCjt<4I610*vOSNdF,J3uT.8ZKqL;mn>wB+5ci7=kaXsfGHEzxDbP-g/AlQy:oY9Wu-y7XW+Sn1=Lc9oJxE/eh*mHUC5FO4kbIPVTr68GMq:BiRl;vtjf2gdw3QY>Ka,p<N.AsDZz0Pv/my:F-98NkehuB<;3p4gGOq>c6DUsMWTYaE5d,ibtXA0n=7H1.LQRofjzlK2rVC*IJ+ZxSwSQM;ry<-LutD0jCV/N7bI:e4.WOKo5dxGZAk*Y+=B>,sJqUFTcPzmni9pE3Hfl6R8wvaXg2h1Ye=0dN-/wIrOoq5,ivB8u;FTM3nsxG2*zabmCAZPDE>JRLk<h.lgXVUH9fWSQ14c7tK+6:yjpDEV+iF0X/hRQ-WLeUPYf5JtjAuaMHcGBbwq:nC7Z6rK<3=xOk8vp2N>ySsgmdI,91*z.l4o;Ts9ba0xJ/Lnfo14RSkFXmP6EgYp7B<+T8qztI=MhAQc3ejyuKwU52D,vZil*;W-dG>N.:HCOVrQd5gECbW-eIkRi,auLml7F9N2+OKZ/GSr3cfDvX4B.0>PJjhT=tU16z:VpoAw;yx<sqH*M8Yn6h-;RMm1u>V:GIw,plxO32KtjUQgWcyCZ=/v8ak0e*.49Tzd<DYX7PJ+HASsr5bFLEnBfqoNid,iKxB;X-YAz+rZb=Lyo:FT<s5HJnQDW.CN*0GwgU>e6fPIl7Mk1tja9RSVpvqhE3cuO482m/9DMbK7f15z,kgJEAe.*>NZla+q<-6HjtRIo0s/;FLXBO:QmpSYvWdxnVUucTyhwi43=CP8Gr2*5SKBVTblmYvc6IG31E>2ow8A:M.inRDfeFadtJZ;4gp+q/yW<LN,XO9=P70HjzxQUCusrk-hRK:aiJy2s4DeCd3+VjHc<-1SIp>gzWrT/fbYLPQ7,M9uUhFxlANqnmOB8k5v0;.E=tZX*Go6w-gvo8BKY+R1P,;pczFJ0IA>rSQ4ECN<nVi*hD:kmqfly/UexjMW9OwbaG2=d53LZ7H.T6Xtus0CE>1-GcA=X,NB;upaRoelZVgkrSn*zF:idjwQ/tD9v63<M+yfm5sJ7IWbTH4hY8K2qPOLx.U4sfdzk9XOy,Ui>W3anMSt;v<o-PhDRcp/jFmNwC+le0G6.51:*78KgVrxJbuBIAqE=QZYTHL2b7KuMca3YEkGNnAl/LTz,Q2XxfFDdH.4PqjtCZUVe0WOiv>+:58R1yp6-rwh<;J=BmsS*Ig9oIK2=LAYd*Nsy,U.ci>p;S8xO/kr:fC5-u4ZJV6Ro1<vlTbBEMeQW3Dz9XjFmPHwn7q+tha0gGyA9siru4GQ/C016Tx5tLpvOREcM-Ud=k2:aS*;zWI+e83FDJgwlmHjY,hbV7NoZX>B<qPfKn.PWt2:kGcOsm0iVo4Fgxj,7YpIB>bhLU.N8*Sru539C<AZ1XEl6yH+-qKw/evRdn;JaTQfD=zM+rXDcan6W=SsL3QjmFz75Jl9Ry4B.CxGt;HYeTAfuUi>0*qEo:,gd<wP/MhZNO1I82vKkp-Vb.O*jVIg7r+-Mp9w/bY1xLu:seAqSXtdma>0ZDoUkH4yP8fQB2K=W;cF5E3,JT<izGCnh6NvlRVjey,=6bzFi9QcXY/;.ET7D>ptk5sf134HLh8WqKAMRglawG0ZI-vrSJNO2+Uxn<Bm*CPud:osqOxDPJdfR/45yIFwrKhGWb27tjmez:iaU;=c.8Av<N9,uYSLM*C0gE>3HlTkXpZ16BQn+Vo-NiWXe3m80aAO:SR=;nQwqD65PrGhYIFbyjBK71k+>.<dgcoZtvEl9Cz-TJ,uf*UV4pLH2/MsxQDz,Xrd8EHj.WUvO0*Vg3oRsc52x7+9;kl/TtP4>mbIpfGJa-=YeihFZq6CLuS1BANKwM<ny:,Zd;/j5fNiPpA2Y4OaW1=0k>onxTJrMH7qFVg9<lUywv:BeX-Dc.KuRzsGE6hL8S3*bIm+QCta18CD3J;/Y9jhg5AXlk+uFUzBy=doqHe6v0nrT.SLGmPtWMcQx:>-wREO4*IpbK7<VZiN2fs,g=y52Y7;V.4qOlvhB<oUKC:JcWe3t-mjk+Qz8GirNL0x*>fnwMa6,bHP/TRSu1EXDF9ZIsdpAEhN:HzJg6tmisFKpC=yQ.R-24jx;A0a1k7B9LfZcGovUXVPrM/>OblDqY8+W*3S,Inwe5<duTHCqb=hAgMZ<D:Lp17V,BI*PrJ/jTsiNcY6y>z2xnoG0kdF5vXOU;.4mKu+E9-lteQaf3SW8RwKu=/7Q9heHksZN:F-m1.aRjTVDLiGB35M>gJdUCyOx8zn0rvpbl4SX2t,cIo*E<A;YWPwqf6+OQcP0:1iw3<L+Tbat-7psz2>hY6xurmX;DGKBlZ/qNH9jnRy,o*5.4VMJSfI=Ag8FdEkCUWevR0.vzxyf8nb*HQ-oe>:W6MJstqk9NPV7+E1Uu<,BO3XLmaA/DCG2YT45iFw;IlShZgr=dcpjK";

			this.codeList = new List<string>();


			int boucleIndex = 0;

			int charListLenght = this.charList.Count;


			//==========================recheche algo crypte
			int i = 0;
			while (i < str.Length)
			{

				// Slice i covers characters i to i + charList.Count - 1, so the second row starts
				// at offset 73.
				codeList.Add(str.Substring(i, charList.Count));

				boucleIndex++;
				i += charListLenght;
			}

			//==========================recheche algo crypte




		}


		//=====================================================
		public char getRandomAlgoChar()
		{

			// Picks uniformly among the alphabet characters, so the result finds its own index in
			// getAlgoCharList instead of falling back to row 0.
			Random rng = new Random();
			char algoChar = charList.ElementAt<char>(rng.Next(charList.Count));
			return algoChar;
		}

		private List<char> getAlgoCharList(char ch)
		{
			// A character outside the alphabet yields index 0 and selects the first row; the index
			// must be below codeList.Count or ElementAt throws.
			int index = findIndexOfCharInCharList(ch, charList);
			return codeList.ElementAt<string>(index).ToCharArray().ToList<char>();
		}

		private int findIndexOfCharInCharList(char ch, List<char> list)
		{
			// The bound is charList.Count even when list is a cipher row; rows have the same
			// length, which keeps the scan in range.
			for (int i = 0; i < charList.Count; i++)
				if (list.ElementAt<char>(i).Equals(ch))
				{
					// With duplicates the earliest match wins.
					return i;
				}

			// Not found gives 0, the same as a match at the first slot, so when encoding an
			// unknown character is treated as '*' and decodes back as '*'.
			return 0;
		}


		/// <summary>
		/// Returns only the substituted characters, without algoChar; decrypteString takes its
		/// selector from str[0], so algoChar has to be put in front before decoding. An empty str
		/// gives an empty result.
		/// </summary>
		public string crypteString(char algoChar, string str)
		{

			string crypter = "";
			List<char> algoCrypter = getAlgoCharList(algoChar);


			List<char> myCharList = str.ToCharArray().ToList<char>();



			//============== loop
			for (int i = 0; i < myCharList.Count; i++)
			{
				// Passing the position makes repeated plain characters encode differently along
				// the string.
				crypter += crypteChar(algoCrypter, myCharList.ElementAt<char>(i), i).ToString();
			}



			return crypter;
		}

		private char crypteChar(List<char> algoCryptage, char charToTransform, int index)
		{
			// Example: 'A' (index 21) at position 2 gives 23, so row[23]; 'z' (index 72) at
			// position 3 gives 75, which the modulo below wraps to 2.
			int indexOfChar = findIndexOfCharInCharList(charToTransform, charList) + index;

			// Decoding looks up the first occurrence in the row, so the round trip holds only if
			// each character occurs once in that row.
			return algoCryptage.ElementAt<char>(indexOfChar % algoCryptage.Count);
		}

		private char deCrypteChar(List<char> algoCryptage, char charToTransform, int index)
		{
			int indexOfChar = findIndexOfCharInCharList(charToTransform, algoCryptage);
			// Reducing the position first leaves at most one wrap: a row slot of 2 at position 3
			// gives 2 - 3 = -1, plus 73 is 72, which is 'z' again.
			int indexOffset = index % algoCryptage.Count;
			return charList.ElementAt<char>(indexOfChar - indexOffset >= 0 ? indexOfChar - indexOffset : (indexOfChar - indexOffset) + algoCryptage.Count);
		}

		public string decrypteString(string str)
		{

			string decryptStr = "";

			// The first character is the row selector, so an empty string throws
			// IndexOutOfRangeException here.
			List<char> algoCrypter4Decrypte = getAlgoCharList(str[0]);
			// Positions restart at 0 after the selector, matching the positions crypteString used.
			List<char> myCripteCharList = str.Substring(1).ToCharArray().ToList<char>();


			for (int i = 0; i < myCripteCharList.Count; i++)
			{
				decryptStr += deCrypteChar(algoCrypter4Decrypte, myCripteCharList.ElementAt<char>(i), i).ToString();
			}
			return decryptStr;
		}
	}
}
