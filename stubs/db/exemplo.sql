-- Sample rows of the stand-in central database, to try the app by hand: `stubs/db/start.sh exemplo`.
-- Company 10; branches 1 (store) and 2 (factory). REPLACE keeps it safe to load again.
-- Users (Senha = Rotinas.SenhaFator(CONTA, password)):
--   1 ADMIN    password 123  every function of Comercial, Loja and Dorsal, branches 1 and 2
--   2 OPERADOR password 456  Comercial transfer and production requests, Loja inventory and restocking, branch 1
-- Products (EAN -> product -> super product): 7891000001004 rice 5 kg, 7891000001011 cola 2 l (also a box of 6),
-- 1021 mozzarella by kg (scale labels 2 1021 ...), 7891000001035 bread roll (made by sector 1 from
-- 7891000001042 flour). WMS load 5001: units 9000001 (A01-001), 9000002 (A01-002), 9000003 (no location);
-- empty units 9000010 and 9000011 for production batches.

REPLACE INTO tbFilial (cdFilial, cdEmpresa, nmFilial, cdFilialTipo) VALUES
    (1, 10, 'LOJA CENTRO', 'L'), (2, 10, 'FÁBRICA', 'F');

REPLACE INTO tbSolUsuario (cdUsuario, nmUsuario, Conta, Senha) VALUES
    (1, 'ADMINISTRADOR', 'ADMIN', 530154764),
    (2, 'OPERADOR', 'OPERADOR', 211028222);
REPLACE INTO tbSolUsuarioFilial (cdUsuario, cdPessoaFilial) VALUES (1, 1), (1, 2), (2, 1);
-- cdSistema: 6 Loja, 7 Dorsal, 9 Comercial (Global.Sistema); 522 authorises stock transfers.
REPLACE INTO tbSolUsuarioFuncao (cdSistema, cdUsuario, cdEmpresa, cdFuncao, cdNivel) VALUES
    (9, 1, 10, 46, 1), (9, 1, 10, 160, 1), (9, 1, 10, 256, 1), (9, 1, 10, 521, 1), (9, 1, 10, 522, 1),
    (9, 1, 10, 523, 1), (9, 1, 10, 533, 1), (9, 1, 10, 925, 1), (9, 1, 10, 929, 1),
    (6, 1, 10, 901, 1), (6, 1, 10, 902, 1), (6, 1, 10, 903, 1), (6, 1, 10, 904, 1), (6, 1, 10, 905, 1),
    (6, 1, 10, 906, 1), (6, 1, 10, 907, 1),
    (7, 1, 10, 1301, 1), (7, 1, 10, 1302, 1), (7, 1, 10, 1303, 1), (7, 1, 10, 1304, 1), (7, 1, 10, 1305, 1),
    (7, 1, 10, 1306, 1), (7, 1, 10, 1307, 1), (7, 1, 10, 1308, 1), (7, 1, 10, 1309, 1),
    (9, 2, 10, 521, 1), (9, 2, 10, 523, 1), (6, 2, 10, 901, 1), (6, 2, 10, 905, 1);

REPLACE INTO tbSolParametro (cdEmpresa, cdPessoaFilial, nmParametro, valor) VALUES
    (10, 1, 'DiretorioCupomPDV', '127.0.0.1'),       -- the store server (BancoLoja, BancoDorsal)
    (10, 2, 'DiretorioCupomPDV', '127.0.0.1'),
    (10, 1, 'ColetorTransfEstMotivoObrigaUn', 'NAO'),
    (10, 1, 'BalancaPreco', 'NAO'),                   -- scale labels carry the weight
    (10, 1, 'BalancaTamanhoCodigo', '4'),
    (10, 1, 'BalancaDecimaisPeso', '3'),
    (10, 1, 'SistemaEtiquetaEletronica', 'ELGIN'),
    (10, 1, 'DiretorioEtiquetaEletronica', 'http://127.0.0.1:8080'),
    (10, 1, 'EtiqEletronicaCodigoLoja', '1'),
    (10, 1, 'EtiqEletronicaUsuario', 'coletor'),
    (10, 1, 'EtiqEletronicaSenha', 'coletor'),
    (10, 1, 'DiretorioEtiquetaEletronicaAux', 'LOJA1');

REPLACE INTO tbClassificacaoProduto (cdEmpresa, cdClassificacaoProduto, nmClassificacaoProduto, cdClassificacaoProdutoPai, cdOrdem) VALUES
    (10, 1, 'MERCEARIA', NULL, 1), (10, 11, 'ARROZ E GRÃOS', 1, 2), (10, 12, 'BEBIDAS', 1, 3),
    (10, 2, 'FRIOS E LATICÍNIOS', NULL, 4), (10, 21, 'QUEIJOS', 2, 5),
    (10, 3, 'PADARIA', NULL, 6), (10, 31, 'PÃES', 3, 7), (10, 32, 'INSUMOS', 3, 8);

REPLACE INTO tbSuperProduto (cdEmpresa, cdSuperProduto, cdFilial, nmProduto, nmProdutoPDV, cdClassificacaoProduto, cdSetorProducao,
        inSetorProducaoIngrediente, inSetorProducaoProdutoFinal, inFracionado, PesoLiquido, vlVenda, AtacadoQtde, AtacadoPreco) VALUES
    (10, 100, 1, 'ARROZ TIPO 1 5KG', 'ARROZ 5KG', 11, NULL, 0, 0, 0, 5000, 24.90, 5, 23.50),
    (10, 101, 1, 'REFRIGERANTE COLA 2L', 'REFRI COLA 2L', 12, NULL, 0, 0, 0, 2000, 8.99, 6, 8.49),
    (10, 102, 1, 'QUEIJO MUSSARELA KG', 'MUSSARELA KG', 21, NULL, 0, 0, 1, NULL, 39.90, NULL, NULL),
    (10, 103, 1, 'PÃO FRANCÊS UN', 'PAO FRANCES', 31, 1, 0, 1, 0, 50, 0.75, NULL, NULL),
    (10, 104, 1, 'FARINHA DE TRIGO 1KG', 'FARINHA 1KG', 32, -1, 1, 0, 0, 1000, 5.49, NULL, NULL);
REPLACE INTO tbProduto (cdEmpresa, cdProduto, cdSuperProduto, cdFilial) VALUES
    (10, 1001, 100, 1), (10, 1011, 101, 1), (10, 1021, 102, 1), (10, 1031, 103, 1), (10, 1041, 104, 1);
REPLACE INTO tbProdutoVenda (cdEmpresa, cdEAN, cdProduto, qtVenda) VALUES
    (10, 7891000001004, 1001, 1), (10, 7891000001011, 1011, 1), (10, 7891000001066, 1011, 6),
    (10, 1021, 1021, 1), (10, 7891000001035, 1031, 1), (10, 7891000001042, 1041, 1);
REPLACE INTO tbEmbalagemSuperProduto (cdEmpresa, cdSuperProduto, cdEmbalagem, qtEmbalagem) VALUES
    (10, 100, 'UN', 1), (10, 100, 'FD', 5), (10, 101, 'UN', 1), (10, 101, 'CX', 6),
    (10, 102, 'KG', 1), (10, 103, 'UN', 1), (10, 104, 'UN', 1), (10, 104, 'FD', 10);
REPLACE INTO tbSuperProdutoVenda (cdEmpresa, cdSuperProduto, vlVenda, vlPromocao, vlPromocaoFidelidade, dtInicioPromocao, dtFimPromocao,
        AtacadoQtde, AtacadoDesconto, prDescCartaoFidelidade) VALUES
    (10, 100, 24.90, 22.90, 21.90, '2020-01-01', '2099-12-31', 5, 5, 3),
    (10, 101, 8.99, NULL, NULL, NULL, NULL, 6, 5.5, NULL),
    (10, 102, 39.90, NULL, NULL, NULL, NULL, NULL, NULL, 10),
    (10, 103, 0.75, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
    (10, 104, 5.49, NULL, NULL, NULL, NULL, NULL, NULL, NULL);

REPLACE INTO tbEstoqueTipo (cdEstoqueTipo, nmEstoqueTipo) VALUES (1, 'LOJA'), (2, 'DEPÓSITO'), (3, 'AVARIA');
REPLACE INTO tbEstoque (cdPessoaFilial, cdEstoqueTipo, cdEmpresa, cdProduto, qtEstoque, vlCustoMedio) VALUES
    (1, 1, 10, 1001, 40, 18.40), (1, 2, 10, 1001, 200, 18.40), (1, 1, 10, 1011, 120, 5.10),
    (1, 1, 10, 1021, 12.5, 27.00), (1, 1, 10, 1031, 300, 0.31), (1, 2, 10, 1041, 50, 3.20);

REPLACE INTO tbCentroCusto (cdCentroCusto, nmCentroCusto, inMorto) VALUES
    (1, 'LOJA CENTRO', 0), (2, 'PADARIA', NULL), (3, 'DESATIVADO', 1);
REPLACE INTO tbEstoqueTipoCentroCustoTransferencia (cdCentroCusto, cdEstoqueTipo) VALUES (1, 1), (1, 3), (2, 1);
REPLACE INTO tbEstoqueTipoCentroCustoTransferenciaSaida (cdCentroCusto, cdEstoqueTipo) VALUES (1, 1), (1, 2), (2, 2);
REPLACE INTO tbMotivoTransferenciaEstoque (cdMotivoTransferenciaEstoque, nmMotivoTransferenciaEstoque) VALUES
    (1, 'AVARIA'), (2, 'VENCIMENTO'), (3, 'CONSUMO INTERNO');
REPLACE INTO tbSetorProducao (cdSetorProducao, nmSetorProducao, cdCentroCusto, inSoProduzMenorOuIgual) VALUES (1, 'PADARIA', 2, 0);

REPLACE INTO tbWmsCargaUma (cdPessoaFilial, cdWmsCargaUma, cdWmsCarga, Bairro, Endereco, cdProduto, cdEmpresaProduto, cdEmbalagem, qtEmbalagem, qtItem) VALUES
    (1, 9000001, 5001, 'A01', '001', 1001, 10, 'FD', 5, 50),
    (1, 9000002, 5001, 'A01', '002', 1011, 10, 'CX', 6, 60),
    (1, 9000003, 5001, NULL, NULL, 1041, 10, 'FD', 10, 20),
    (1, 9000010, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
    (1, 9000011, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);
REPLACE INTO tbWmsEndereco (cdPessoaFilial, Bairro, Endereco, inPega, inBloqueadoSistema, qtEstoque, cdWmsCargaUma, vlCustoUnitario,
        dtEntrada, cdProduto, cdEmpresaProduto, cdEmbalagem, qtEmbalagem) VALUES
    (1, 'A01', '001', 0, 2, 50, 9000001, 18.40, '2024-01-10', 1001, 10, 'FD', 5),
    (1, 'A01', '002', 0, 2, 60, 9000002, 5.10, '2024-01-10', 1011, 10, 'CX', 6),
    (1, 'A01', '003', 0, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
    (1, 'P01', '001', 1, NULL, 12, NULL, 18.40, NULL, 1001, 10, 'UN', 1);

REPLACE INTO tbColetorReabastecimento (cdColetorReabastecimento, cdProduto, cdUsuarioSolicitou, dtSolicitacao, txObs) VALUES
    (1, 1011, 2, '2024-01-10 09:00:00', 'Gôndola vazia');

-- Shelf label "GÔNDOLA 60x40" (sizes in mm; cdCampo is a CamposEtiqueta value: 0 price, 1 product, 3 code).
REPLACE INTO tbLayOut (cdLayOut, nmLayOut, qtPorPagina, qtColunas, DistVertical, DistHorizontal) VALUES (1, 'GÔNDOLA 60x40', 1, 1, 40, 60);
REPLACE INTO tbLayOutCampo (cdLayOut, cdCampo, PosicaoX, PosicaoY, Largura, Altura, Alinhamento, nmFonte, TamanhoFonte,
        inNegrito, inItalico, inBorda, inReverso, Texto, CorFonte, CorFundo) VALUES
    (1, 1, 2, 2, 56, 8, 0, 'sans-serif', 10, 1, 0, 0, 0, NULL, '#000000', '#FFFFFF'),
    (1, 0, 2, 14, 56, 14, 2, 'sans-serif', 24, 1, 0, 0, 0, NULL, '#000000', '#FFFFFF'),
    (1, 3, 2, 30, 56, 8, 1, 'monospace', 8, 0, 0, 0, 0, NULL, '#000000', '#FFFFFF');

REPLACE INTO tbNotaEmitida (cdPessoaFilial, cdNotaEmitida, Canhoto) VALUES (1, 123, NULL), (1, 124, NULL);

-- Issue 9: scan-session kinds; the label parameters of branch 1 (Bluetooth label layout 1, layout 2 for
-- products with wholesale prices; decimals with a dot); what the labels show of the products; the barcode
-- on layout 1 and the wholesale layout 2 (cdCampo: 0 price, 1 product, 3 code, 4 barcode, 59 wholesale
-- quantity, 61 wholesale price, 63 wholesale caption, 71 unit caption, 116 date of the price).
REPLACE INTO tbColetorLeituraTipo (cdColetorLeituraTipo, nmColetorLeituraTipo, inRepeteProduto, inData) VALUES
    (1, 'CONTAGEM', 0, 0), (2, 'VALIDADE', 1, 1), (3, 'RUPTURA', 0, 0);
REPLACE INTO tbSolParametro (cdEmpresa, cdPessoaFilial, nmParametro, valor) VALUES
    (10, 1, 'TipoImpressoraBlueTooth', 'BematechPP10B'),
    (10, 1, 'LayoutEtiquetaBlueTooth', '1'),
    (10, 1, 'LayoutEtiquetaBlueToothAtacado1', '2'),
    (10, 1, 'LayoutEtiquetaBlueToothAtacado2', '2'),
    (10, 1, 'LayoutEtiquetaBlueToothAtacado3', '2'),
    (10, 1, 'EtiquetasGondolaPorPagina', '1'),
    (10, 1, 'EtiquetasGondolaCarreiras', '1'),
    (10, 1, 'EtiqCartazPrecoColoca100g', '30'),
    (10, 1, 'PrecoColoca100gArred', 'NAO'),
    (10, 1, 'PercentualDescontoPreco01', '0'),
    (10, 1, 'PercentualDescontoPreco02', '0');
UPDATE tbSuperProduto SET cdUnidadeMedida = 'G', prTotalTributos = 18.5 WHERE cdEmpresa = 10 AND cdSuperProduto IN (100, 103, 104);
UPDATE tbSuperProduto SET cdUnidadeMedida = 'ML', prTotalTributos = 32.1 WHERE cdEmpresa = 10 AND cdSuperProduto = 101;
REPLACE INTO tbLayOutCampo (cdLayOut, cdCampo, PosicaoX, PosicaoY, Largura, Altura, Alinhamento, nmFonte, TamanhoFonte,
        inNegrito, inItalico, inBorda, inReverso, Texto, CorFonte, CorFundo) VALUES
    (1, 4, 2, 18, 30, 9, 0, 'sans-serif', 8, 0, 0, 0, 0, NULL, '#000000', '#FFFFFF');
REPLACE INTO tbLayOut (cdLayOut, nmLayOut, qtPorPagina, qtColunas, DistVertical, DistHorizontal) VALUES (2, 'GÔNDOLA ATACADO 60x40', 1, 1, 40, 60);
REPLACE INTO tbLayOutCampo (cdLayOut, cdCampo, PosicaoX, PosicaoY, Largura, Altura, Alinhamento, nmFonte, TamanhoFonte,
        inNegrito, inItalico, inBorda, inReverso, Texto, CorFonte, CorFundo) VALUES
    (2, 1, 2, 2, 56, 8, 0, 'sans-serif', 10, 1, 0, 0, 0, NULL, '#000000', '#FFFFFF'),
    (2, 0, 2, 12, 28, 10, 0, 'sans-serif', 24, 1, 0, 0, 0, NULL, '#000000', '#FFFFFF'),
    (2, 63, 32, 8, 26, 4, 0, 'sans-serif', 10, 0, 0, 0, 0, 'A PARTIR DE', '#000000', '#FFFFFF'),
    (2, 59, 32, 12, 8, 4, 0, 'sans-serif', 14, 1, 0, 0, 0, NULL, '#000000', '#FFFFFF'),
    (2, 71, 40, 12, 18, 4, 0, 'sans-serif', 10, 0, 0, 0, 0, NULL, '#000000', '#FFFFFF'),
    (2, 61, 32, 18, 26, 6, 0, 'sans-serif', 20, 1, 0, 0, 0, NULL, '#000000', '#FFFFFF'),
    (2, 4, 2, 21, 30, 9, 0, 'sans-serif', 8, 0, 0, 0, 0, NULL, '#000000', '#FFFFFF'),
    (2, 3, 2, 33, 30, 4, 0, 'monospace', 8, 0, 0, 0, 0, NULL, '#000000', '#FFFFFF'),
    (2, 116, 40, 36, 18, 4, 0, 'sans-serif', 8, 0, 0, 0, 0, NULL, '#000000', '#FFFFFF');
-- Issue 7: production sectors belong to a branch.
UPDATE tbSetorProducao SET cdPessoaFilial = 1 WHERE cdSetorProducao = 1;
-- Issue 8: Comercial orders: price tables (the client's price is the product's times Fator), payment
-- conditions, sellers and two clients (search by name, or by CPF/CNPJ with or without its punctuation).
REPLACE INTO tbTabelaPreco (cdTabela, nmTabela, Fator) VALUES (1, 'VAREJO', 1), (2, 'ATACADO', 0.95);
REPLACE INTO tbCondicaoPagamento (cdCondicao, nmCondicao) VALUES (1, 'À VISTA'), (2, '30 DIAS'), (3, '30/60 DIAS');
REPLACE INTO tbVendedor (cdVendedor, Nome) VALUES (1, 'CARLOS'), (2, 'MARIA');
REPLACE INTO tbPessoaComercial (cdPessoaComercial, nmPessoa, CpfCnpj, CpfCnpjFormatado, Endereco, cdTabela, cdCondicao) VALUES
    (1, 'MERCADINHO BOA VISTA LTDA', 12345678000190, '12.345.678/0001-90', 'RUA DAS FLORES, 100', 2, 2),
    (2, 'ANA SILVA', 12345678909, '123.456.789-09', 'AV. BRASIL, 50', 1, 1);
